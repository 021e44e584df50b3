/*
 * Dual COM interface with an ETipoCartao Tipo and three string properties, all readable and
 * writable.
 */
using Quadatix.Enumeracoes;
using System;
using System.Runtime.InteropServices;

namespace Quadatix.Interfaces
{
    [Guid("9F1203FB-D2DF-4234-85C2-6F6AAFF6338E")]
    [InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsDual)]
    public interface ICartao
    {
        ETipoCartao Tipo { get; set; }
        string Codigo { get; set; }
        string Endereco { get; set; }
        string Nome { get; set; }
    }
}
