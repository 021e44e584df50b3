/*
 * Holds a double array and a string array as separate fields; nothing here ties their lengths
 * together.
 */
using System;
using System.Runtime.InteropServices;

namespace Quadatix.Estruturas_de_Dados
{
    [Guid("B590D233-E166-41E1-BD72-871B91F593D1")]
    public struct OnLine 
    {
        public double[] Litragem;
        public string[] Bico;
    }
}
