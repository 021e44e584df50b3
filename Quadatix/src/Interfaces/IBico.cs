/*
 * Dual COM interface with settable properties and four methods; of the two SetStatus overloads,
 * one takes a char and returns nothing, and the other takes a Comunicacao and returns a bool.
 */
using Quadatix.Classes;
using Quadatix.Enumeracoes;
using Quadatix.Estruturas_de_Dados;
using System;
using System.Runtime.InteropServices;

namespace Quadatix.Interfaces
{
    [Guid("50046AA7-1A71-4912-BDF0-9A25AB394D29")]
    [InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsDual)]
    public interface IBico
    {
        int Numero { get; set; }
        int PosicaoFisica { get; set; }
        int Canal { get; set; }
        int Slot { get; set; }
        char Modelo { get; set; }
        char Modo { get; set; }
        int EnderecoLogico { get; set; }
        int PosicaoLogica { get; set; }
        int VirgulaLitro { get; set; }
        int VirgulaPU { get; set; }
        double ValorNaBomba { get; set; }
        double LitrosNaBomba { get; set; }
        double ValorPorLitro { get; set; }
        EStatusBico Status { get; set; }
        ELeitorStatus LeitorStatus { get; set; }
        Cartao Cartao { get; set; }
        /// <summary>
        /// The Encerrante values are strings here, while ValorNaBomba and LitrosNaBomba are
        /// doubles.
        /// </summary>
        String EncerranteLitro { get; set; }
        String EncerranteLitroInicial { get; set; }
        String EncerranteValor { get; set; }
        String Template { get; set; }
        SCombustivel Combustivel { get; set; }
        LeitorDeCartao LeitorDeCartao { get; set; }
        void SetStatus(char status);
        bool SetStatus(Comunicacao comunicacao);
        bool SetEncerrantes(Comunicacao comunicacao);
        string ToXML();
    }
}
