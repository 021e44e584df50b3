/*
 * Nozzle actions, each valued as a character code, so casting to char yields 'O', 'N' or 'S'.
 */
using System;
using System.Runtime.InteropServices;

namespace Quadatix.Enumeracoes
{
    [Guid("16246BC2-C249-4E9E-853E-A2BCF51B45EA")]
    public enum EAcaoBico
    {
        Liberar_Cartao_Ok = 'O', //79,
        Bloquear_Cartao_NOK = 'N', //78,
        Liberar_SemCartao = 'S' //83
    }
}
