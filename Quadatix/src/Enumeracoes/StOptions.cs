/*
 * Enum with a fixed Guid that numbers seven states 0 to 6; Livre is 0 and is therefore the
 * default.
 */
using System;
using System.Runtime.InteropServices;

namespace Quadatix.Enumeracoes
{
    [Guid("759292A0-B5FE-4AC0-8090-DD7565C2AA74")]
    public enum StOptions
    {
        Livre = 0,
        Pronta = 1,
        Falha = 2,
        Concluiu = 3,
        Abastecendo = 4,
        Bloqueada = 5,
        SolicitaLib = 6
    }
}
