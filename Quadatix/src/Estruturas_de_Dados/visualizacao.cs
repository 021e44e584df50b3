/*
 * Wraps a single string, stfull, which is null by default.
 */
using System;
using System.Runtime.InteropServices;

namespace Quadatix.Estruturas_de_Dados
{
    [Guid("8BC9E25F-3465-495C-B714-2D0C1828A181")]
    public struct visualizacao
    {
        public string stfull;
    }
}
