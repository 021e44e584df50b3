/*
 * Dual COM interface for one record: an address as both text and bytes, a status, an id,
 * references to other objects, a timestamp, amounts, decimal places and four Cartao slots.
 */
using Quadatix.Classes;
using Quadatix.Enumeracoes;
using System;
using System.Runtime.InteropServices;

namespace Quadatix.Interfaces
{
    [Guid("C0CD6A56-C68C-468B-979D-6596E2211F02")]
    [InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsDual)]
    public interface IAbastecimento
    {
        string Endereco { get; set; }
        /// <summary>
        /// Declared beside Endereco as a separate property, so each implementer decides whether the
        /// text and byte forms stay in step.
        /// </summary>
        byte[] EnderecoBytes { get; set; }
        EStatusAbastecimento Status { get; set; }
        string ID { get; set; }
        Concentrador Concentrador { get; set; }
        Bico Bico { get; set; }
        DateTime DataHora { get; set; }
        double ValorAbastecido { get; set; }
        double LitrosAbastecidos { get; set; }
        double ValorPorLitro { get; set; }
        /// <summary>
        /// Read-only through this interface, unlike CasaDecimalValorPorLitro, so callers cannot set
        /// it here.
        /// </summary>
        int CasaDecimalLitro { get; }
        int CasaDecimalValorPorLitro { get; set; }
        Cartao CartaoFuncionario { get; set; }
        Cartao CartaoCliente { get; set; }
        Cartao CartaoVeiculo { get; set; }
        Cartao CartaoMotorista { get; set; }
        int TempoDeAbastecimento { get; set; }
        EStatusConfirmacaoLeitura StatusConfirmacaoLeitura { get; set; }
    }
}
