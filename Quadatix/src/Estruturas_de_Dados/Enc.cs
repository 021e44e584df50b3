/*
 * Three string fields, so any numeric valor is kept as unparsed text.
 */
using System;
using System.Runtime.InteropServices;

namespace Quadatix.Estruturas_de_Dados
{
    [Guid("AD7113BF-A829-4798-A262-CEE798536E0D")]
    public struct Enc
    {
        public string Bico;
        public string tipo;
        public string valor;
    }
}
