/*
 * Enum with a fixed Guid; its five members are numbered 0 to 4 in declaration order.
 */
using System;
using System.Runtime.InteropServices;

namespace Quadatix.Enumeracoes
{
    [Guid("844AAA69-7667-4412-B567-562DE28A9502")]
    public enum ETipoComunicacao
    {
        Serial,
        USB,
        TCPIP,
        Homologacao,
        USB_Serial
    }
}
