/*
 * Exposes one Comunicacao to COM clients through IComunicacaoDelphi, with each property and method
 * here forwarding straight to that held object. Link state such as Concentrador, ByteArray or TX
 * therefore lives only in the Comunicacao and is shared with any other code that holds the same
 * instance. The parameterless constructor builds its own Comunicacao, and the other takes one in.
 * GetCheck2 and GetVisualizacao are built on the forwarded GetCheck and STVisualizacao. Nothing in
 * this file checks arguments or catches exceptions, so statuses, results and errors come back from
 * Comunicacao unchanged.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Quadatix.Enumeracoes;
using Quadatix.Estruturas_de_Dados;
using Operacoes.Classes;
using Quadatix.Interfaces;

namespace Quadatix.Classes
{
    /// <summary>
    /// The Delphi/COM face holds a Comunicacao (comunicador) and hands on to it every member whose
    /// body is not in ComunicacaoDelphi.cs.
    /// </summary>
    [Guid("5E0C2B9A-7D41-4C3F-9A86-1B2E3D4F5A60")]
    [ClassInterface(ClassInterfaceType.None)]
    public partial class ComunicacaoDelphi : IComunicacaoDelphi, IDisposable
    {
        #region Atributos

        /// <summary>
        /// The single target of every forwarded member. Because the second constructor stores
        /// whatever it is given, two ComunicacaoDelphi objects built on one Comunicacao share its
        /// link, buffers and settings.
        /// </summary>
        private Comunicacao comunicador;
        private Operacao operacao = new Operacao();
        private Validacao validar = new Validacao();

        #endregion

        #region Construtor

        /// <summary>
        /// A COM client creates the class with no arguments: it gets a Comunicacao of its own,
        /// which reads the link settings from the registry.
        /// </summary>
        public ComunicacaoDelphi() : this(new Comunicacao())
        {
        }

        /// <summary>
        /// Stores the reference without a check. A null argument is accepted here and fails only
        /// later, with a NullReferenceException, at the first member that forwards to it.
        /// </summary>
        public ComunicacaoDelphi(Comunicacao comunicador)
        {
            this.comunicador = comunicador;
        }

        #endregion

        #region Atributos do comunicador

        /// <summary>
        /// Each property in this region reads and writes the matching Comunicacao member directly
        /// and keeps no value of its own. A value set here is the one Comunicacao uses in its next
        /// command, and a value Comunicacao changes is what the next get returns.
        /// </summary>
        public int Concentrador { get { return comunicador.Concentrador; } set { comunicador.Concentrador = value; } }
        public List<string> Parametros { get { return comunicador.Parametros; } set { comunicador.Parametros = value; } }
        public string RetornoComunicacao { get { return comunicador.RetornoComunicacao; } set { comunicador.RetornoComunicacao = value; } }
        public List<Byte> BytesRecebidos { get { return comunicador.BytesRecebidos; } set { comunicador.BytesRecebidos = value; } }
        /// <summary>
        /// ByteArray is the buffer that Comunicacao methods such as SetConfirmaDescarga fill with
        /// their frame, so assigning it from the COM side affects the buffer the next command is
        /// built in.
        /// </summary>
        public byte[] ByteArray { get { return comunicador.ByteArray; } set { comunicador.ByteArray = value; } }
        public bool TX { get { return comunicador.TX; } set { comunicador.TX = value; } }
        public bool RX { get { return comunicador.RX; } set { comunicador.RX = value; } }
        /// <summary>
        /// The COM name PAF_ECF_COMMtimeout maps onto the Comunicacao member PAF_ECF_COMM.
        /// </summary>
        public bool PAF_ECF_COMMtimeout { get { return comunicador.PAF_ECF_COMM; } set { comunicador.PAF_ECF_COMM = value; } }
        public int PortaTCPFixa { get { return comunicador.PortaTCPFixa; } set { comunicador.PortaTCPFixa = value; } }

        /// <summary>
        /// Read-only, so the link type can be read here but cannot be changed through this class.
        /// </summary>
        private ETipoComunicacao tipoComunicacao { get { return comunicador.tipoComunicacao; } }

        #endregion

        #region Métodos Auxiliares

        /// <summary>
        /// The frame check comes from Comunicacao, so GetCheck2 follows whatever rule it applies.
        /// </summary>
        private byte GetCheck(IList<byte> bytes) { return comunicador.GetCheck(bytes); }

        /// <summary>
        /// Check of a text record, as two hex digits: the frame check computed over its characters.
        /// </summary>
        private string GetCheck2(string texto)
        {
            // Builds a byte list from the text, one byte per character in order, and hands it to
            // the shared frame check.
            List<byte> bytes = new List<byte>();
            foreach (char caractere in texto)
            {
                // Convert.ToByte(char) throws an OverflowException for any character above code
                // 255, so text outside that range fails instead of being truncated.
                bytes.Add(Convert.ToByte(caractere));
            }
            // Two zero bytes are appended after the characters, so the check covers the text
            // followed by those two bytes. Empty text is checked as just the two zeros.
            bytes.Add(0);
            bytes.Add(0);
            // Formats the check byte as two uppercase hex digits, so a check of 10 gives "0A" and
            // 255 gives "FF".
            return GetCheck(bytes).ToString("X2");
        }

        private string GetVisualizacao()
        {
            // STVisualizacao takes its data by ref. The text it writes into this local is dropped,
            // and only its return value reaches the caller.
            string dados = string.Empty;
            return comunicador.STVisualizacao(ref dados);
        }

        #endregion

        #region Métodos do comunicador

        /// <summary>
        /// The defaults let a caller pass only the command: timeout 1, with the connection opened
        /// before and closed after the exchange.
        /// </summary>
        public bool ComunicacaoConcentrador(string strComando, int timeout = 1, bool abrirConexao = true, bool fecharConexao = true) { return comunicador.ComunicacaoConcentrador(strComando, timeout, abrirConexao, fecharConexao); }
        public EStatusDaComunicacaoConcentrador TestarComunicacao() { return comunicador.TestarComunicacao(); }
        public void AbrirComunicacaoPorta() { comunicador.AbrirComunicacaoPorta(); }
        public void FecharComunicacaoPorta() { comunicador.FecharComunicacaoPorta(); }
        /// <summary>
        /// The params array is passed on as a single array, so Comunicacao sees the same strings in
        /// the same order.
        /// </summary>
        public bool SetConfiguracoesNoRegistro(ETipoComunicacao tipoComunicacao, params string[] args) { return comunicador.SetConfiguracoesNoRegistro(tipoComunicacao, args); }

        public EStatusComando SetNumeroSerieConcentrador(string numeroSerie) { return comunicador.SetNumeroSerieConcentrador(numeroSerie); }
        public EStatusComando SetIDConcentrador(int idConcentrador) { return comunicador.SetIDConcentrador(idConcentrador); }
        public Concentrador GetVersaoConcentrador() { return comunicador.GetVersaoConcentrador(); }
        public EStatusComando SetRelogioConcentrador(string dataEHora) { return comunicador.SetRelogioConcentrador(dataEHora); }
        public DateTime GetRelogioConcentrador() { return comunicador.GetRelogioConcentrador(); }

        public EStatusComando SetConfiguracaoBico(Bico bico) { return comunicador.SetConfiguracaoBico(bico); }
        public EStatusComando SetConfiguracaoBicoComLeitor(Bico bico) { return comunicador.SetConfiguracaoBicoComLeitor(bico); }
        public Bico GetConfiguracaoBico(int numeroBico) { return comunicador.GetConfiguracaoBico(numeroBico); }
        public Bico GetConfiguracaoBicoComLeitor(int numeroBico) { return comunicador.GetConfiguracaoBicoComLeitor(numeroBico); }
        public bool ApagarConfiguracao() { return comunicador.ApagarConfiguracao(); }
        public Bico GetStatusBico(int numeroBico) { return comunicador.GetStatusBico(numeroBico); }

        /// <summary>
        /// Always passes false to the Comunicacao method, so COM clients cannot choose the other
        /// value of that argument.
        /// </summary>
        public Abastecimento GetLeituraDeAbastecimento() { return comunicador.GetLeituraDeAbastecimento(false); }
        public Abastecimento GetLeituraDeAbastecimentoPAFECF() { return comunicador.GetLeituraDeAbastecimentoPAFECF(); }
        public Abastecimento GetLeituraDeAbastecimentoPT() { return comunicador.GetLeituraDeAbastecimentoPT(); }
        public Abastecimento SetConfirmacaoLeituraAbastecimento(Abastecimento abastecimento) { return comunicador.SetConfirmacaoLeituraAbastecimento(abastecimento); }
        public Abastecimento GetLeituraDeAbastecimentoSemApagar() { return comunicador.GetLeituraDeAbastecimentoSemApagar(); }
        public Abastecimento SetConfirmacaoLeituraAbastecimentoSemApagar(Abastecimento abastecimento) { return comunicador.SetConfirmacaoLeituraAbastecimentoSemApagar(abastecimento); }
        public bool ApagarAbastecimentos() { return comunicador.ApagarAbastecimentos(); }
        public string GetPrimeiroAbastecimentoNaoApagadoParaEnvio() { return comunicador.GetPrimeiroAbastecimentoNaoApagadoParaEnvio(); }
        public Abastecimento GetMemoriaDeAbastecimentos(string enderecoAbastecimento) { return comunicador.GetMemoriaDeAbastecimentos(enderecoAbastecimento); }

        public Bico GetEncerrantesBico(int numeroBico) { return comunicador.GetEncerrantesBico(numeroBico); }
        public Bico GetPrecoDoBico(int numeroBico) { return comunicador.GetPrecoDoBico(numeroBico); }
        public Bico GetPrecoDoBicoNivel(int numeroBico, int Nivel) { return comunicador.GetPrecoDoBicoNivel(numeroBico, Nivel); }
        public EStatusComando SetPrecoBico(int numeroBico, string valorBico) { return comunicador.SetPrecoBico(numeroBico, valorBico); }
        public EStatusComando SetPrecoBicoNivel(int numeroBico, int Nivel, string valorBico) { return comunicador.SetPrecoBicoNivel(numeroBico, Nivel, valorBico); }
        public EStatusComando DesbloquearBico(int numeroBico) { return comunicador.DesbloquearBico(numeroBico); }
        public EStatusComando BloquearBico(int numeroBico) { return comunicador.BloquearBico(numeroBico); }
        /// <summary>
        /// ID is a UInt16, so a caller can only pass 0..65535.
        /// </summary>
        public EStatusComando LiberaAbasteceID(int numeroBico, UInt16 ID, char Campo_ID, char Liberacao, string LimiteValor2D, string LimiteLitros) { return comunicador.LiberaAbasteceID(numeroBico, ID, Campo_ID, Liberacao, LimiteValor2D, LimiteLitros); }
        public EStatusComando LiberacaoAbastece(int numeroBico, EAcaoBico Acao, string LimiteValor2D, string LimiteLitros) { return comunicador.LiberacaoAbastece(numeroBico, Acao, LimiteValor2D, LimiteLitros); }
        public EStatusComando SetValorAbastecimento(int numeroBico, string valorAbastecimento) { return comunicador.SetValorAbastecimento(numeroBico, valorAbastecimento); }
        public EStatusComando SetLitrosAbastecimento(int numeroBico, string litrosAbastecimento) { return comunicador.SetLitrosAbastecimento(numeroBico, litrosAbastecimento); }

        public EStatusComando SetCadastroDeCartao(ETipoCartao tipo, string codigo) { return comunicador.SetCadastroDeCartao(tipo, codigo); }
        public Cartao GetCadastroDeCartao(ETipoCartao tipo, string endereco) { return comunicador.GetCadastroDeCartao(tipo, endereco); }
        public Cartao GetCadastroDeCartao(string codigo, ETipoCartao tipo) { return comunicador.GetCadastroDeCartao(codigo, tipo); }
        public List<Cartao> GetArquivoCartoes(ETipoCartao tipo) { return comunicador.GetArquivoCartoes(tipo); }
        public EStatusComando DeletaRegistroDeCartao(string codigo, ETipoCartao tipo) { return comunicador.DeletaRegistroDeCartao(codigo, tipo); }
        public EStatusComando DeletaRegistroDeCartao(ETipoCartao tipo, string endereco) { return comunicador.DeletaRegistroDeCartao(tipo, endereco); }
        public EStatusComando DeletaRegistroDeCartao(ETipoCartao tipo) { return comunicador.DeletaRegistroDeCartao(tipo); }

        public EStatusComando SetConfiguracaoLan(SConfiguracaoTCPIP configuracao) { return comunicador.SetConfiguracaoLan(configuracao); }
        public SConfiguracaoTCPIP GetConfiguracaoLan() { return comunicador.GetConfiguracaoLan(); }
        public EStatusComando SetConfiguracaoServidorSMTP(SConfiguracaoEmail configuracao) { return comunicador.SetConfiguracaoServidorSMTP(configuracao); }
        /// <summary>
        /// The ref forms fill the caller's own variable, while the forms ending in 2 return the
        /// settings as their result instead.
        /// </summary>
        public void GetConfiguracaoServidorSMTP(ref SConfiguracaoEmail configuracao) { comunicador.GetConfiguracaoServidorSMTP(ref configuracao); }
        public SConfiguracaoEmail GetConfiguracaoServidorSMTP2() { return comunicador.GetConfiguracaoServidorSMTP2(); }
        public EStatusComando SetConfiguracaoUsuarioSMTP(SConfiguracaoEmail configuracao) { return comunicador.SetConfiguracaoUsuarioSMTP(configuracao); }
        public void GetConfiguracaoUsuarioSMTP(ref SConfiguracaoEmail configuracao) { comunicador.GetConfiguracaoUsuarioSMTP(ref configuracao); }
        public SConfiguracaoEmail GetConfiguracaoUsuarioSMTP2() { return comunicador.GetConfiguracaoUsuarioSMTP2(); }
        public EStatusComando SetDestinatarioSMTP(SDestinatarioSMTP destinatario) { return comunicador.SetDestinatarioSMTP(destinatario); }
        public SDestinatarioSMTP GetDestinatarioSMTP(int codigo, char Tipo) { return comunicador.GetDestinatarioSMTP(codigo, Tipo); }
        public EStatusComando SetTipoCombustivel(SCombustivel combustivel) { return comunicador.SetTipoCombustivel(combustivel); }
        public SCombustivel GetTipoCombustivel(int codigo) { return comunicador.GetTipoCombustivel(codigo); }
        public EStatusComando SetHorarioEnvioTotais(SHorarioEnvioTotais horario) { return comunicador.SetHorarioEnvioTotais(horario); }
        public SHorarioEnvioTotais GetHorarioEnvioTotais(int codigo) { return comunicador.GetHorarioEnvioTotais(codigo); }

        public EStatusComando StartConfiguracaoDeLeitorDeCartoes(int slot, int canal) { return comunicador.StartConfiguracaoDeLeitorDeCartoes(slot, canal); }
        public EStatusComando EndConfiguracaoDeLeitorDeCartoes() { return comunicador.EndConfiguracaoDeLeitorDeCartoes(); }

        /// <summary>
        /// The four firmware calls are forwarded without any check on their order or state. Keeping
        /// the sequence of start, packets, stop and execute is left to the caller and Comunicacao.
        /// </summary>
        public EStatusGravacaoFirmware StartGravacaoFirmware(long tamanhoArquivo) { return comunicador.StartGravacaoFirmware(tamanhoArquivo); }
        public EStatusGravacaoFirmware SendPacoteFirmware(byte[] buffer, int indexPacote, bool ReabrirConexao) { return comunicador.SendPacoteFirmware(buffer, indexPacote, ReabrirConexao); }
        public EStatusGravacaoFirmware StopGravacaoFirmware() { return comunicador.StopGravacaoFirmware(); }
        public EStatusGravacaoFirmware ExecuteFirmware() { return comunicador.ExecuteFirmware(); }

        public SMedidor GetStatusMedidor(int NumeroMedidor) { return comunicador.GetStatusMedidor(NumeroMedidor); }
        public SMedidor GetStatusTank(int numero_tanque) { return comunicador.GetStatusTank(numero_tanque); }
        /// <summary>
        /// Comunicacao throws instead of returning a status when the tank number is outside 0..255.
        /// The exception message then starts with "Erro:".
        /// </summary>
        public EStatusComando SetConfirmaDescarga(int numero_tanque) { return comunicador.SetConfirmaDescarga(numero_tanque); }
        public Descarga GetDescarga() { return comunicador.GetDescarga(); }

        #endregion

        #region Métodos Legado MFX do comunicador

        /// <summary>
        /// The legacy calls forward their ref arguments, so the struct or string that Comunicacao
        /// fills is the caller's own variable.
        /// </summary>
        public Error CobAlteraPreco(string dados) { return comunicador.CobAlteraPreco(dados); }
        public void CobLeEnc(ref Enc dados) { comunicador.CobLeEnc(ref dados); }
        public Error CobLePPL(ref string dados) { return comunicador.CobLePPL(ref dados); }
        public void CobLeStructIDSt(ref Abast3 dados) { comunicador.CobLeStructIDSt(ref dados); }
        public void CobLeStructSt(ref Abast2 dados) { comunicador.CobLeStructSt(ref dados); }
        public void CobLeVis(ref visualizacao dados) { comunicador.CobLeVis(ref dados); }
        public Error CobPreset(string dados) { return comunicador.CobPreset(dados); }
        public bool CobSetClock(ref string dados) { return comunicador.CobSetClock(ref dados); }
        public Error AlteraPreco(string bico, double preco, byte decimais) { return comunicador.AlteraPreco(bico, preco, decimais); }
        public Error AutoLibera(string bico) { return comunicador.AutoLibera(bico); }
        public Error BloqueiaBico(string bico) { return comunicador.BloqueiaBico(bico); }
        public Encerrante ConsultaEncerrante(char modo, string bico) { return comunicador.ConsultaEncerrante(modo, bico); }
        public abast LeAbastecimento() { return comunicador.LeAbastecimento(); }
        public abast LeAbFix() { return comunicador.LeAbFix(); }
        public abast LeRegistro(int NumReg) { return comunicador.LeRegistro(NumReg); }
        public string LePart(char option) { return comunicador.LePart(option); }
        public double LePPL(string bico) { return comunicador.LePPL(bico); }

        #endregion
    }
}
