/*
 * Communication parameter keys with implicit values from 0 (Concentrador) to 11 (ProtocoloSerial),
 * so reordering members changes their numbers.
 */
using System.Runtime.InteropServices;

namespace Quadatix.Enumeracoes
{
    [Guid("85168596-01D6-4850-B988-124CF83F7E30")]
    public enum EParametrosComunicacao
    {
        Concentrador,
        Tipo,
        PortaCOM,
        PID,
        VID,
        EnderecoIP,
        PortaTCP,
        MascaraSubRede,
        DNSPadrao,
        Gateway,
        DHCP,
        ProtocoloSerial
    }
}
