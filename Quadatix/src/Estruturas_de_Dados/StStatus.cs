/*
 * Single string Value; same shape as Retorno, but a separate type.
 */
using System;
using System.Runtime.InteropServices;

namespace Quadatix.Estruturas_de_Dados
{
    [Guid("EF246738-F6E1-4247-ADF7-EA0AA48C0290")]
    public struct StStatus
    {
        public string Value;
    }
}
