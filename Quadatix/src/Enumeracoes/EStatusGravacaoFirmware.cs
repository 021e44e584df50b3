/*
 * Enum with a fixed Guid listing ten explicit codes in no numeric order; no member is 0, so a
 * default or unset value matches no name and prints as the bare number 0.
 */
using System;
using System.Runtime.InteropServices;

namespace Quadatix.Enumeracoes
{
    [Guid("F0497BE9-387E-4841-83B4-4C48780C8C5D")]
    public enum EStatusGravacaoFirmware
    {
        ComandoProcessadoComSucesso = 83,
        TamanhoMaiorQueOSuportadoPelaMemoria = 84,
        PonteiroDeMemoriaNaoInicializado = 78,
        MemoriaCheia = 77,
        PerdaDePacote = 73,
        ErroDeGravacaoDeMemoria = 82,
        NaoExisteAplicativoNovoNaMemoria = 87,
        CalculandoCheck = 67,
        TamanhoRecebidoDiferenteDoInformado = 68,
        ProcessoCancelado = 95,

    }
}
