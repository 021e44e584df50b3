/*
 * Declares the dual COM interface through which COM clients and .NET callers drive a concentrador.
 * It covers connection properties and commands, Bico configuration, prices and locking, fuelling
 * reads and confirmations, card records, LAN, SMTP, fuel and send-time settings, card readers,
 * firmware transfer, tank and Descarga reads, and a block of legacy MFX calls. Every member marked
 * ComVisible(false) has a List<T> type, which COM interop cannot marshal, so those members are
 * usable only from .NET; the rest appear in the exported type library. Most of the newer commands
 * report an EStatusComando and the firmware calls an EStatusGravacaoFirmware, while the legacy
 * calls use Error, bool, strings or ref parameters instead.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Quadatix.Classes;
using Quadatix.Estruturas_de_Dados;
using Quadatix.Enumeracoes;

namespace Quadatix.Interfaces
{
    /// <summary>
    /// InterfaceIsDual exposes the members both through IDispatch for late-bound callers and
    /// through a vtable for early-bound clients. Changing the Guid or the member order breaks
    /// clients built against the registered type library.
    /// </summary>
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [ComVisible(true)]
    [Guid("871FEFD5-60E1-4677-85BF-E4FB55674833")]
    public interface IComunicacaoDelphi
    {
        #region Atributos

        int Concentrador { get; set; }

        [ComVisible(false)]
        List<string> Parametros { get; set; }

        string RetornoComunicacao { get; set; }

        [ComVisible(false)]
        List<Byte> BytesRecebidos { get; set; }

        /// <summary>
        /// This byte[] property is the byte buffer COM clients can reach, because arrays marshal as
        /// a SAFEARRAY, whereas the List&lt;Byte&gt; BytesRecebidos above is hidden from COM.
        /// </summary>
        byte[] ByteArray { get; set; }

        bool TX { get; set; }

        bool RX { get; set; }

        [ComVisible(true)]
        bool PAF_ECF_COMMtimeout { get; set; }

        [ComVisible(true)]
        int PortaTCPFixa { get; set; }

        #endregion

        #region Metodos

        /// <summary>
        /// Defaults are a timeout of 1 and both connection flags true, so a call that passes only
        /// strComando gets those values. The defaults are written into the type library, so COM
        /// clients may also omit them.
        /// </summary>
        bool ComunicacaoConcentrador(string strComando, int timeout = 1, bool abrirConexao = true, bool fecharConexao = true);

        EStatusDaComunicacaoConcentrador TestarComunicacao();

        void AbrirComunicacaoPorta();

        void FecharComunicacaoPorta();

        /// <summary>
        /// With params, .NET callers can list the settings after tipoComunicacao as separate
        /// arguments. They arrive as one string array, which is empty when none are given.
        /// </summary>
        bool SetConfiguracoesNoRegistro(ETipoComunicacao tipoComunicacao, params string[] args);

        #region Concentrador

        EStatusComando SetNumeroSerieConcentrador(string numeroSerie);

        EStatusComando SetIDConcentrador(int idConcentrador);

        Classes.Concentrador GetVersaoConcentrador();

        /// <summary>
        /// The clock is written as a string but read back by GetRelogioConcentrador as a DateTime,
        /// which COM marshals as an OLE DATE.
        /// </summary>
        EStatusComando SetRelogioConcentrador(string dataEHora);

        DateTime GetRelogioConcentrador();

        EStatusComando SetConfiguracaoBico(Classes.Bico bico);

        EStatusComando SetConfiguracaoBicoComLeitor(Classes.Bico bico);

        Bico GetConfiguracaoBico(int numeroBico);

        Bico GetConfiguracaoBicoComLeitor(int numeroBico);

        bool ApagarConfiguracao();

        Classes.Bico GetStatusBico(int numeroBico);

        Abastecimento GetLeituraDeAbastecimento();

        Abastecimento GetLeituraDeAbastecimentoPAFECF();

        Abastecimento GetLeituraDeAbastecimentoPT();

        Abastecimento SetConfirmacaoLeituraAbastecimento(Abastecimento abastecimento);

        Abastecimento GetLeituraDeAbastecimentoSemApagar();

        Abastecimento SetConfirmacaoLeituraAbastecimentoSemApagar(Abastecimento abastecimento);

        bool ApagarAbastecimentos();

        string GetPrimeiroAbastecimentoNaoApagadoParaEnvio();

        Abastecimento GetMemoriaDeAbastecimentos(string enderecoAbastecimento);

        Bico GetEncerrantesBico(int numeroBico);

        Classes.Bico GetPrecoDoBico(int numeroBico);

        /// <summary>
        /// The Nivel variants add an integer level to the same per-Bico price read and
        /// string-valued write as GetPrecoDoBico and SetPrecoBico.
        /// </summary>
        Classes.Bico GetPrecoDoBicoNivel(int numeroBico, int Nivel);


        EStatusComando SetPrecoBico(int numeroBico, string valorBico);

        EStatusComando SetPrecoBicoNivel(int numeroBico, int Nivel, string valorBico);
        
        EStatusComando DesbloquearBico(int numeroBico);

        EStatusComando BloquearBico(int numeroBico);
        
        /// <summary>
        /// ID is a UInt16, so it is limited to 0–65535. Campo_ID and Liberacao are single chars,
        /// and both limits are passed as strings rather than numbers.
        /// </summary>
        EStatusComando LiberaAbasteceID(int numeroBico, UInt16 ID, char Campo_ID, char Liberacao, string LimiteValor2D, string LimiteLitros);
        
        /// <summary>
        /// Takes the same string limits as LiberaAbasteceID, but the action is chosen by an
        /// EAcaoBico value instead of chars.
        /// </summary>
        EStatusComando LiberacaoAbastece(int numeroBico, EAcaoBico Acao, string LimiteValor2D, string LimiteLitros);

        EStatusComando SetValorAbastecimento(int numeroBico, string valorAbastecimento);

        EStatusComando SetLitrosAbastecimento(int numeroBico, string litrosAbastecimento);

        EStatusComando SetCadastroDeCartao(ETipoCartao tipo, string codigo);

        /// <summary>
        /// The two GetCadastroDeCartao overloads differ only in parameter order: type first takes
        /// endereco, string first takes codigo. COM has no overloading, so the type library
        /// exporter gives the later overload a decorated name, such as one with a _2 suffix.
        /// </summary>
        Cartao GetCadastroDeCartao(ETipoCartao tipo, string endereco);

        Cartao GetCadastroDeCartao(string codigo, ETipoCartao tipo);


        [ComVisible(false)]
        List<Cartao> GetArquivoCartoes(ETipoCartao tipo);


        /// <summary>
        /// The same order rule picks the overload here as for GetCadastroDeCartao. A third overload
        /// takes only the card type, and COM clients see all three under distinct decorated names.
        /// </summary>
        EStatusComando DeletaRegistroDeCartao(string codigo, ETipoCartao tipo);

        EStatusComando DeletaRegistroDeCartao(ETipoCartao tipo, string endereco);

        EStatusComando DeletaRegistroDeCartao(ETipoCartao tipo);

        #region TCPIP

        EStatusComando SetConfiguracaoLan(SConfiguracaoTCPIP configuracao);

        SConfiguracaoTCPIP GetConfiguracaoLan();

        #endregion

        #region Email

        EStatusComando SetConfiguracaoServidorSMTP(SConfiguracaoEmail configuracao);

        /// <summary>
        /// SMTP server settings can be read two ways: into a struct passed by reference, or as the
        /// struct returned by GetConfiguracaoServidorSMTP2. The user settings below follow the same
        /// pattern.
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

        #endregion

        #region Leitor de Cartões

        EStatusComando StartConfiguracaoDeLeitorDeCartoes(int slot, int canal);

        EStatusComando EndConfiguracaoDeLeitorDeCartoes();

        #endregion

        #region Firmware

        /// <summary>
        /// The file size is given up front as a long. SendPacoteFirmware then takes a byte buffer
        /// with its packet index and a ReabrirConexao flag, and each firmware step reports an
        /// EStatusGravacaoFirmware.
        /// </summary>
        EStatusGravacaoFirmware StartGravacaoFirmware(long tamanhoArquivo);

        EStatusGravacaoFirmware SendPacoteFirmware(byte[] buffer, int indexPacote, bool ReabrirConexao);

        EStatusGravacaoFirmware StopGravacaoFirmware();

        EStatusGravacaoFirmware ExecuteFirmware();

        #endregion

        #region Tanque

        /// <summary>
        /// Both tank reads return the same SMedidor struct, one keyed by NumeroMedidor and one by
        /// numero_tanque.
        /// </summary>
        Quadatix.Estruturas_de_Dados.SMedidor GetStatusMedidor(int NumeroMedidor);
        
        Quadatix.Estruturas_de_Dados.SMedidor GetStatusTank(int numero_tanque);

        EStatusComando SetConfirmaDescarga(int numero_tanque);

        #endregion

        #region Descarga

        Quadatix.Estruturas_de_Dados.Descarga GetDescarga();

        #endregion

        #endregion

        #region Métodos Legado MFX

        /// <summary>
        /// Legacy calls keep their own result conventions (Error, bool, plain strings, or structs
        /// filled through ref parameters) rather than EStatusComando.
        /// </summary>
        Error CobAlteraPreco(string dados);

        void CobLeEnc(ref Enc dados);

        Error CobLePPL(ref string dados);

        void CobLeStructIDSt(ref Abast3 dados);

        void CobLeStructSt(ref Abast2 dados);

        void CobLeVis(ref visualizacao dados);

        Error CobPreset(string dados);

        bool CobSetClock(ref string dados);

        /// <summary>
        /// Price is a double with a separate byte count of decimals, unlike SetPrecoBico, which
        /// takes the price as a string.
        /// </summary>
        Error AlteraPreco(string bico, double preco, byte decimais);

        Error AutoLibera(string bico);

        Error BloqueiaBico(string bico);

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
        /// The Ref variants mirror AlteraPreco, AutoLibera, BloqueiaBico and Preset, but hand the
        /// Error back through a ref parameter instead of a return value.
        /// </summary>
        void RefAltPreco(string bico, double preco, byte decimais, ref Error status);

        void RefAutoLibera(string bico, ref Error status);

        void RefBloqueiaBico(string bico, ref Error status);

        bool SetClock(string dados);

        /// <summary>
        /// Takes only day, hour and minute, each as a byte in the range 0–255.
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
        /// The single argument is a byte, so values above 255 cannot be passed.
        /// </summary>
        bool Inicializaserial(byte np);

        /// <summary>
        /// Returns a C# long, which stays a 64-bit integer on the COM side.
        /// </summary>
        long FechaSerial();

        Error AutorizaAbast(string bico);

        void RefPreset(string bico, double valor, ref Error status);
        #endregion
    }
}
