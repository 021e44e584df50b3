/*
 * Enum with codes written in hex; SemBusca is 0xff, the largest value a byte can hold.
 */
using System;
using System.Runtime.InteropServices;

namespace Quadatix.Enumeracoes
{
    [Guid("254D830C-9785-4D42-9C32-641885703052")]
    public enum ETipoDispositivo
    {
        Bomba = 0x00,
        Repetidor = 0x01,
        Impressora = 0x02,
        SemBusca = 0xff
    }
}
