/*
 * Enum with a fixed Guid that mixes char literals and integers: SeguirComLeitura and FimDoArquivo
 * take the character codes of 'L' and 'f'.
 */
using System;
using System.Runtime.InteropServices;

namespace Quadatix.Enumeracoes
{
    [Guid("3EFFA3AB-590A-450C-8431-FF3A0AECA5B2")]
    public enum EStatusLeituraDoConcentrador
    {
        SeguirComLeitura = 'L',
        FimDoArquivo = 'f',
        FalhaNoProcessamento = 114,
        ErroDeParametro = 112,
    }
}
