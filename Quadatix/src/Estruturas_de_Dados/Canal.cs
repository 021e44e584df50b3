/*
 * Pairs a byte array with a double array; both are null until assigned.
 */
using System;
using System.Runtime.InteropServices;

namespace Quadatix.Estruturas_de_Dados
{
    [Guid("93BC43BB-1441-4EFE-A099-6F7062051603")]
    public struct Canal
    {
        public byte[] canal;
        public double[] PuAux;
    }
}
