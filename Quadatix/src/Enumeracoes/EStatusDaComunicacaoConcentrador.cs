/*
 * Enum with a fixed Guid; OK is 2, not 0, so a zero or default-initialized value means
 * FalhaNaPorta.
 */
using System;
using System.Runtime.InteropServices;

namespace Quadatix.Enumeracoes
{
    [Guid("1560A0AB-A91E-4B18-B9DA-A312A2CEB728")]
    public enum EStatusDaComunicacaoConcentrador
    {
        FalhaNaPorta = 0,
        ConcentradorNaoResponde = 1,
        OK = 2,
        FalhaNaComunicacao = 3
    }
}
