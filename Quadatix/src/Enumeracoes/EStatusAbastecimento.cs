/*
 * Refuelling record states, valued as the character codes '?', '=' and '<'.
 */
using System;
using System.Runtime.InteropServices;

namespace Quadatix.Enumeracoes
{
    [Guid("56265092-4BA9-4805-AE35-CACF8B8F101E")]
    public enum EStatusAbastecimento
    {
        ValidoNaoApagado = '?',
        ValidoLidoNaoApagado = '=', // 61,
        ValidoApagado = '<' //60,
    }
}
