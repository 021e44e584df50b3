/*
 * Enum with a fixed Guid that numbers nine states 0 through 8 in declaration order, so numeric
 * comparisons between them follow that order.
 */
using System;
using System.Runtime.InteropServices;

namespace Quadatix.Enumeracoes
{
    [Guid("422A686E-E65A-4386-96FC-1794AB92CF7C")]
    public enum EStatusDaComunicacao
    {
        SemComunicacao = 0,
        Iniciada = 1,
        Cancelada = 2,
        VerificandoDirecao = 3,
        VerificandoConcentrador = 4,
        VerificandoComando = 5,
        RecebendoDados = 6,
        AguardandoFim = 7,
        Encerrada = 8,
    }
}
