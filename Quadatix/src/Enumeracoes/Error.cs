/*
 * Enum with codes 0 to 5; ErroString is 0 and None is 1, so default(Error) is ErroString, not
 * None.
 */
using System;
using System.Runtime.InteropServices;
namespace Quadatix.Enumeracoes
{
    [Guid("57863D87-BC8C-4AED-B9F5-F316AF60DAA7")]
    public enum Error
    {
        ErroString = 0,
        None,
        ErroCodBico,
        ErroCaracterModo,
        ErroTimeOut,
        ErroResposta
    }
}
