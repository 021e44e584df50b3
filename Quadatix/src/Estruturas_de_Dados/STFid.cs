/*
 * Single-string wrapper holding the Status text, null by default.
 */
using System;
using System.Runtime.InteropServices;

namespace Quadatix.Estruturas_de_Dados
{
    [Guid("DD6F84C6-680D-43C4-AB7E-CB92029B3E2D")]
    public struct STFid 
    {
        public string Status;
    }
}
