/*
 * Single-string wrapper; a default instance holds null in Value.
 */
using System;
using System.Runtime.InteropServices;

namespace Quadatix.Estruturas_de_Dados
{
    [Guid("F30F0878-118F-4292-A038-0EF30F8CF8E2")]
    public struct Retorno
    {
        public string Value;
    }
}
