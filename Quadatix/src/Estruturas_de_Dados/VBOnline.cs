/*
 * String and double arrays as separate fields, like OnLine but declared in the opposite order.
 */
using System;
using System.Runtime.InteropServices;

namespace Quadatix.Estruturas_de_Dados
{
    [Guid("40EDCEB4-7B97-49C3-9644-B8314318B6F3")]
    public struct VBOnline
    {
        public string[] Bico;
        public double[] Volumne;
    }
}
