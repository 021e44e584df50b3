/*
 * Enum with a fixed Guid; its first three codes equal those of EStatusComando, and Pendente adds a
 * fourth, 80.
 */
using System;
using System.Runtime.InteropServices;

namespace Quadatix.Enumeracoes
{
    [Guid("5CC0020E-1CB5-4FAD-9B81-17D58549E334")]
    public enum EStatusConfirmacaoLeitura
    {
        Incrementado = 115,
        NaoIncrementado = 114,
        IDInexistente = 112,
        Pendente = 80,
    }
}
