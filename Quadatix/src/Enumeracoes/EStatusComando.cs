/*
 * Enum with a fixed Guid for COM and three explicit, non-sequential codes.
 */
using System;
using System.Runtime.InteropServices;


namespace Quadatix.Enumeracoes
{
    [Guid("D1B8F627-5EDD-455C-AA1E-E953EE2855F2")]
    public enum EStatusComando
    {
        ComandoProcessadoComSucesso = 115,
        ErroNoProcessamento = 114,
        ErroDeParametro = 112,
    }
}
