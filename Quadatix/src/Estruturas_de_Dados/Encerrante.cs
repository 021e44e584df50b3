/*
 * String Bico with a numeric Valor; stEncerrante keeps the same kind of value as a string instead.
 */
using System;
using System.Runtime.InteropServices;

namespace Quadatix.Estruturas_de_Dados
{
    [Guid("1ED36BC9-5227-4279-8670-51199EFB9553")]
    public struct Encerrante
    {
        public string Bico;
        public double Valor;
    }
}
