/*
 * Declares a second dual COM interface covering most of the same concentrador commands as
 * IComunicacaoDelphi. It has none of that interface's connection properties, nor
 * ComunicacaoConcentrador, TestarComunicacao or the port open and close calls. In their place it
 * adds card records that carry a name, a Wi-TAG register group and a log-writing command. Where
 * signatures match, one public method on an implementing class can serve both interfaces.
 * GetLeituraDeAbastecimento differs, though: it takes an optional isPAFECF flag here and no
 * argument there. List-typed members are again hidden from COM.
 */
using Quadatix.Classes;
using Quadatix.Enumeracoes;
using Quadatix.Estruturas_de_Dados;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Quadatix.Interfaces
{
    /// <summary>
    /// Dual like IComunicacaoDelphi, so both early- and late-bound COM clients reach it. Its own
    /// Guid keeps it a distinct interface in the registry.
    /// </summary>
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [ComVisible(true)]
    [Guid("3010F226-F8EC-421B-B880-2712C2CEB36C")]
    public interface IComunicacaoQuadatix
    {
        #region Metodos

        #region Comunicacao

        /// <summary>
        /// Settings after tipoComunicacao arrive as one string array, which is empty when the
        /// caller passes none.
        /// </summary>
        bool SetConfiguracoesNoRegistro(ETipoComunicacao tipoComunicacao, params string[] args);

        #endregion

        #region Concentrador

        EStatusComando SetNumeroSerieConcentrador(string numeroSerie);

        EStatusComando SetIDConcentrador(int idConcentrador);

        Quadatix.Classes.Concentrador GetVersaoConcentrador();

        EStatusComando SetRelogioConcentrador(string dataEHora);

        /// <summary>
        /// Read back as a DateTime, an OLE DATE over COM, although SetRelogioConcentrador takes the
        /// value as a string.
        /// </summary>
        DateTime GetRelogioConcentrador();

        #endregion

        #region Bico

        EStatusComando SetConfiguracaoBico(Bico bico);

        EStatusComando SetConfiguracaoBicoComLeitor(Bico bico);

        Bico GetConfiguracaoBico(int numeroBico);

        Bico GetConfiguracaoBicoComLeitor(int numeroBico);

        bool ApagarConfiguracao();

        Bico GetStatusBico(int numeroBico);

        /// <summary>
        /// isPAFECF defaults to false when omitted, and the default is exported so COM callers can
        /// omit it too. GetLeituraDeAbastecimentoPAFECF is declared separately below.
        /// </summary>
        Abastecimento GetLeituraDeAbastecimento(bool isPAFECF = false);

        Abastecimento GetLeituraDeAbastecimentoPAFECF();

        Abastecimento GetLeituraDeAbastecimentoPT();

        SMedidor GetStatusMedidor(int NumeroMedidor);

        Abastecimento SetConfirmacaoLeituraAbastecimento(Abastecimento abastecimento);

        Abastecimento GetLeituraDeAbastecimentoSemApagar();

        Abastecimento SetConfirmacaoLeituraAbastecimentoSemApagar(Abastecimento abastecimento);

        bool ApagarAbastecimentos();

        string GetPrimeiroAbastecimentoNaoApagadoParaEnvio();

        Abastecimento GetMemoriaDeAbastecimentos(string enderecoAbastecimento);

        Bico GetEncerrantesBico(int numeroBico);

        Bico GetPrecoDoBico(int numeroBico);

        /// <summary>
        /// The price goes in as a string, whereas the legacy AlteraPreco takes a double plus a
        /// decimals byte.
        /// </summary>
        EStatusComando SetPrecoBico(int numeroBico, string valorBico);

        EStatusComando DesbloquearBico(int numeroBico);

        EStatusComando BloquearBico(int numeroBico);

        EStatusComando SetValorAbastecimento(int numeroBico, string valorAbastecimento);

        EStatusComando SetLitrosAbastecimento(int numeroBico, string litrosAbastecimento);

        #endregion

        #region Cartao

        EStatusComando SetCadastroDeCartao(ETipoCartao tipo, string codigo);

        /// <summary>
        /// Argument order alone selects the overload: type first takes endereco, string first takes
        /// codigo. COM clients see the later overload under an exporter-decorated name.
        /// </summary>
        Cartao GetCadastroDeCartao(ETipoCartao tipo, string endereco);

        Cartao GetCadastroDeCartao(string codigo, ETipoCartao tipo);

        [ComVisible(false)]
        List<Cartao> GetArquivoCartoes(ETipoCartao tipo);

        /// <summary>
        /// The same order rule applies to the deletion overloads, plus one that takes only the card
        /// type.
        /// </summary>
        EStatusComando DeletaRegistroDeCartao(string codigo, ETipoCartao tipo);

        EStatusComando DeletaRegistroDeCartao(ETipoCartao tipo, string endereco);

        EStatusComando DeletaRegistroDeCartao(ETipoCartao tipo);

        #endregion

        #region TCPIP

        EStatusComando SetConfiguracaoLan(SConfiguracaoTCPIP configuracao);

        SConfiguracaoTCPIP GetConfiguracaoLan();

        #endregion

        #region Email

        EStatusComando SetConfiguracaoServidorSMTP(SConfiguracaoEmail configuracao);

        /// <summary>
        /// Reads into a struct passed by reference, while GetConfiguracaoServidorSMTP2 returns the
        /// struct instead. The user settings follow the same pairing.
        /// </summary>
        void GetConfiguracaoServidorSMTP(ref SConfiguracaoEmail configuracao);
        SConfiguracaoEmail GetConfiguracaoServidorSMTP2();

        EStatusComando SetConfiguracaoUsuarioSMTP(SConfiguracaoEmail configuracao);

        void GetConfiguracaoUsuarioSMTP(ref SConfiguracaoEmail configuracao);
        
        SConfiguracaoEmail GetConfiguracaoUsuarioSMTP2();


        EStatusComando SetDestinatarioSMTP(SDestinatarioSMTP destinatario);

        SDestinatarioSMTP GetDestinatarioSMTP(int codigo, char Tipo);

        #endregion

        #region Combustivel

        EStatusComando SetTipoCombustivel(SCombustivel combustivel);

        SCombustivel GetTipoCombustivel(int codigo);

        #endregion

        #region Horario Envio Totais

        EStatusComando SetHorarioEnvioTotais(SHorarioEnvioTotais horario);

        SHorarioEnvioTotais GetHorarioEnvioTotais(int codigo);

        #endregion

        #region Leitor de Cartões

        EStatusComando StartConfiguracaoDeLeitorDeCartoes(int slot, int canal);

        EStatusComando EndConfiguracaoDeLeitorDeCartoes();

        #endregion

        #region Firmware

        EStatusGravacaoFirmware StartGravacaoFirmware(long tamanhoArquivo);

        /// <summary>
        /// Each packet is sent with its index and a ReabrirConexao flag, and the result is reported
        /// as EStatusGravacaoFirmware, as for the other firmware steps.
        /// </summary>
        EStatusGravacaoFirmware SendPacoteFirmware(byte[] buffer, int indexPacote, bool ReabrirConexao);

        EStatusGravacaoFirmware StopGravacaoFirmware();

        EStatusGravacaoFirmware ExecuteFirmware();

        #endregion

        #region Wi-TAG

        /// <summary>
        /// The three Wi-TAG register calls take no arguments and each returns an EStatusComando.
        /// </summary>
        EStatusComando StartCadastroWiTag();

        EStatusComando StopCadastroWiTag();

        EStatusComando CleanCadastroWiTag();


        /// <summary>
        /// Matches SetCadastroDeCartao and GetCadastroDeCartao(tipo, endereco) with an added nome
        /// string.
        /// </summary>
        EStatusComando SetCadastroDeCartaoComNome(ETipoCartao tipo, string codigo, string nome);

        Cartao GetCadastroDeCartaoComNome(ETipoCartao tipo, string endereco);

        /// <summary>
        /// Returns a List&lt;Cartao&gt;, so like GetArquivoCartoes it is hidden from COM.
        /// </summary>
        [ComVisible(false)]
        List<Cartao> GetArquivoCartoesComNome(ETipoCartao tipo);

        #endregion

        #region Logs

        /// <summary>
        /// Takes the destination path as a string and reports the outcome as EStatusComando.
        /// </summary>
        EStatusComando GraveLogDoQuadatix(string caminhoDoArquivo);

        #endregion

        #endregion

        #region Métodos MFX

        Error CobAlteraPreco(string dados);

        void CobLeEnc(ref Enc dados);

        Error CobLePPL(ref string dados);

        void CobLeStructIDSt(ref Abast3 dados);

        void CobLeStructSt(ref Abast2 dados);

        void CobLeVis(ref visualizacao dados);

        Error CobPreset(string dados);

        bool CobSetClock(ref string dados);

        Error AlteraPreco(string bico, double preco, byte decimais);

        Error AutoLibera(string bico);

        Error BloqueiaBico(string bico);

        /// <summary>
        /// Same signature as in IComunicacaoDelphi, where it sits in the main block rather than
        /// among the legacy calls.
        /// </summary>
        EStatusComando LiberacaoAbastece(int numeroBico, EAcaoBico Acao, string LimiteValor2D, string LimiteLitros);

        Encerrante ConsultaEncerrante(char modo, string bico);

        abast LeAbastecimento();

        abast LeAbFix();

        abast LeRegistro(int NumReg);

        string LePart(char option);

        double LePPL(string bico);

        MultiStatus LeStatus();

        StStatus2 LeStatusVB();

        string LeSTEncerrante(string modo, string bico);

        string LeStReduzida();

        string LeStRegistro(int endereco);

        string LeStringAb(ref string dados);

        string LeStringAbVB();

        void LeStringX(ref Retorno2 dados);

        stEncerrante LeStructEncerrante(string modo, string bico);

        stPPl LeStructPPL(string bico);

        void LeStructSt(ref Abast2 dados);

        StStatus LeStStatus();

        string LeStStatus2();

        string LeStatusTodosBicos();

        OnLine LeVisualizacao();

        Error Preset(string bico, double valor);

        /// <summary>
        /// As in the other interface, these Ref forms return Error through a ref parameter instead
        /// of as the result.
        /// </summary>
        void RefAltPreco(string bico, double preco, byte decimais, ref Error status);

        void RefAutoLibera(string bico, ref Error status);

        void RefBloqueiaBico(string bico, ref Error status);

        bool SetClock(string dados);

        /// <summary>
        /// Only day, hour and minute are passed, each as a byte.
        /// </summary>
        bool SetIntClock(byte dia, byte hora, byte minuto);

        bool SetPreset(string dados);

        string STVisualizacao(ref string dados);

        AbastVB VBLeAbastecimento();

        void VBLePPL(ref string dados);

        VBOnline VBLeVisualizacao();

        void VBSetAutoLibera(ref string bico);

        void VBSetBloqueiaBico(ref string bico);

        void VBSetPPL(ref string dados);


        /// <summary>
        /// A byte argument, so values above 255 cannot be passed.
        /// </summary>
        bool Inicializaserial(byte np);

        /// <summary>
        /// A C# long, which is 64 bits wide for COM callers as well.
        /// </summary>
        long FechaSerial();

        Error AutorizaAbast(string bico);

        void RefPreset(string bico, double valor, ref Error status);

        #endregion
    }
}
