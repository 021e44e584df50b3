using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using System.Net.Sockets;
using Microsoft.Win32;
using LibUsbDotNet.LibUsb;
using Operacoes.Classes;
using Quadatix.Enumeracoes;

namespace Quadatix.Classes
{
    /// <summary>
    /// The link to the controller: the settings kept in the registry, the port (serial, USB or
    /// TCP/IP) and the exchange of one request frame for one reply frame.
    /// </summary>
    public partial class Comunicacao : Interfaces.IComunicacaoQuadatix, Interfaces.IComunicacao
    {
        #region Atributos

        /// <summary>
        /// The settings live under HKEY_CURRENT_USER, one value per EParametrosComunicacao name.
        /// </summary>
        private const string ChaveDoRegistro = @"Software\Quadatix";

        /// <summary>
        /// The VID and PID that Home shows, used when the settings give none.
        /// </summary>
        private const int VIDPadrao = 49745;
        private const int PIDPadrao = 5893;

        private Operacao operacao = new Operacao();
        private Validacao validar = new Validacao();

        /// <summary>
        /// Set by StopComm and cleared by StartComm. It ends the retry loops and the wait for a
        /// reply.
        /// </summary>
        private bool bstop;

        internal ETipoComunicacao tipoComunicacao;

        private TcpClient clienteTCP;
        private NetworkStream fluxoTCP;
        private SerialPort portaSerial;
        private UsbContext contextoUSB;
        private IUsbDevice dispositivoUSB;
        private UsbEndpointReader leitorUSB;
        private UsbEndpointWriter escritorUSB;

        private ComunicacaoDelphi legado;

        #endregion

        #region Propriedades

        public bool TX { get; set; }
        public bool RX { get; set; }
        public bool ErroDeComunicacao { get; private set; }
        public int Concentrador { get; set; }

        /// <summary>
        /// The settings read from the registry, indexed by EParametrosComunicacao.
        /// </summary>
        public List<string> Parametros { get; set; }
        public String RetornoComunicacao { get; set; }
        public List<Byte> BytesRecebidos { get; set; }
        public byte[] ByteArray { get; set; }
        public bool PAF_ECF_COMM { get; set; }

        /// <summary>
        /// TCP port used when the settings give none.
        /// </summary>
        public int PortaTCPFixa { get; set; }
        public bool USBSerial { get; set; }
        public List<string> USBPortsSerial { get; set; }

        /// <summary>
        /// Baud rate of the serial link; 9600 when empty.
        /// </summary>
        public String ProtocoloSerial { get; set; }
        public Int32 PortaTCPConecta { get; set; }

        /// <summary>
        /// Answers the legacy calls whose bodies ComunicacaoDelphi holds, over this same link.
        /// </summary>
        private ComunicacaoDelphi Legado
        {
            get { return legado ?? (legado = new ComunicacaoDelphi(this)); }
        }

        #endregion

        #region Construtor

        public Comunicacao()
        {
            Concentrador = 1;
            ByteArray = new byte[0];
            BytesRecebidos = new List<byte>();
            RetornoComunicacao = string.Empty;
            LerConfiguracoesDoRegistro();
        }

        #endregion

        #region Configurações

        /// <summary>
        /// Writes the type and the slots from PortaCOM on: 0 port name, 1 PID, 2 VID, 3 IP, 4 TCP
        /// port, 5 mask, 6 DNS, 7 gateway, 8 DHCP, 9 serial protocol. Missing slots are written
        /// empty. This instance then uses the new settings.
        /// </summary>
        public bool SetConfiguracoesNoRegistro(ETipoComunicacao tipoComunicacao, params string[] args)
        {
            try
            {
                using (RegistryKey chave = Registry.CurrentUser.CreateSubKey(ChaveDoRegistro))
                {
                    chave.SetValue(EParametrosComunicacao.Concentrador.ToString(), Concentrador.ToString());
                    chave.SetValue(EParametrosComunicacao.Tipo.ToString(), tipoComunicacao.ToString());
                    for (int i = 0; i <= EParametrosComunicacao.ProtocoloSerial - EParametrosComunicacao.PortaCOM; i++)
                    {
                        string valor = (args != null && i < args.Length && args[i] != null) ? args[i] : string.Empty;
                        chave.SetValue((EParametrosComunicacao.PortaCOM + i).ToString(), valor);
                    }
                }

                FecharComunicacaoPorta();
                LerConfiguracoesDoRegistro();
                return true;
            }
            catch (Exception ex)
            {
                string mensagem;
                if (ex.Message.Contains("Erro:"))
                    mensagem = ex.Message;
                else
                    mensagem = operacao.GetMensagemDeErro(ex, "Erro ao gravar as configurações de comunicação", GetType().Namespace, GetType().ToString(), "SetConfiguracoesNoRegistro");

                throw new Exception(mensagem);
            }
        }

        private void LerConfiguracoesDoRegistro()
        {
            Parametros = new List<string>();
            using (RegistryKey chave = Registry.CurrentUser.OpenSubKey(ChaveDoRegistro))
            {
                foreach (EParametrosComunicacao parametro in Enum.GetValues(typeof(EParametrosComunicacao)))
                {
                    Parametros.Add(chave == null ? string.Empty : Convert.ToString(chave.GetValue(parametro.ToString(), string.Empty)));
                }
            }

            int valor;
            if (int.TryParse(Parametros[(int)EParametrosComunicacao.Concentrador], out valor))
                Concentrador = valor;

            ETipoComunicacao tipo;
            tipoComunicacao = Enum.TryParse(Parametros[(int)EParametrosComunicacao.Tipo], out tipo) ? tipo : ETipoComunicacao.Serial;
            PortaTCPConecta = int.TryParse(Parametros[(int)EParametrosComunicacao.PortaTCP], out valor) ? valor : PortaTCPFixa;
            ProtocoloSerial = Parametros[(int)EParametrosComunicacao.ProtocoloSerial];
            USBSerial = tipoComunicacao == ETipoComunicacao.USB_Serial;
            USBPortsSerial = new List<string>(SerialPort.GetPortNames());
        }

        #endregion

        #region Porta

        public void AbrirComunicacaoPorta()
        {
            try
            {
                switch (tipoComunicacao)
                {
                    case ETipoComunicacao.TCPIP:
                        if (clienteTCP != null) return;
                        clienteTCP = new TcpClient();
                        clienteTCP.Connect(Parametros[(int)EParametrosComunicacao.EnderecoIP], PortaTCPConecta);
                        fluxoTCP = clienteTCP.GetStream();
                        break;

                    case ETipoComunicacao.USB:
                        if (dispositivoUSB != null) return;
                        int vid, pid;
                        if (!int.TryParse(Parametros[(int)EParametrosComunicacao.VID], out vid)) vid = VIDPadrao;
                        if (!int.TryParse(Parametros[(int)EParametrosComunicacao.PID], out pid)) pid = PIDPadrao;
                        contextoUSB = new UsbContext();
                        IUsbDevice dispositivo = null;
                        foreach (IUsbDevice encontrado in contextoUSB.List())
                        {
                            if (dispositivo == null && encontrado.VendorId == vid && encontrado.ProductId == pid)
                                dispositivo = encontrado;
                        }
                        if (dispositivo == null) throw new Exception("Dispositivo USB não encontrado.");
                        dispositivo.Open();
                        dispositivo.ClaimInterface(0);
                        dispositivoUSB = dispositivo;
                        escritorUSB = dispositivoUSB.OpenEndpointWriter(LibUsbDotNet.Main.WriteEndpointID.Ep01);
                        leitorUSB = dispositivoUSB.OpenEndpointReader(LibUsbDotNet.Main.ReadEndpointID.Ep01);
                        break;

                    default:
                        // Serial, USB_Serial and Homologacao all go through a serial port. A USB
                        // serial adapter with no port name takes the first port found.
                        if (portaSerial != null) return;
                        string nomePorta = Parametros[(int)EParametrosComunicacao.PortaCOM];
                        if (string.IsNullOrEmpty(nomePorta) && USBSerial && USBPortsSerial.Count > 0)
                            nomePorta = USBPortsSerial[0];
                        int velocidade;
                        if (!int.TryParse(ProtocoloSerial, out velocidade)) velocidade = 9600;
                        portaSerial = new SerialPort(nomePorta, velocidade, Parity.None, 8, StopBits.One);
                        portaSerial.Open();
                        break;
                }
            }
            catch (Exception ex)
            {
                FecharComunicacaoPorta();
                string mensagem;
                if (ex.Message.Contains("Erro:"))
                    mensagem = ex.Message;
                else
                    mensagem = operacao.GetMensagemDeErro(ex, "Erro ao abrir a porta de comunicação", GetType().Namespace, GetType().ToString(), "AbrirComunicacaoPorta");

                throw new Exception(mensagem);
            }
        }

        public void FecharComunicacaoPorta()
        {
            if (clienteTCP != null)
            {
                clienteTCP.Close();
                clienteTCP = null;
                fluxoTCP = null;
            }

            if (portaSerial != null)
            {
                if (portaSerial.IsOpen) portaSerial.Close();
                portaSerial = null;
            }

            if (dispositivoUSB != null)
            {
                dispositivoUSB.ReleaseInterface(0);
                dispositivoUSB.Close();
                dispositivoUSB = null;
                leitorUSB = null;
                escritorUSB = null;
            }
        }

        /// <summary>
        /// The USB device is reset; every link is closed, so the next call opens it again.
        /// </summary>
        public void ResetDevice()
        {
            if (dispositivoUSB != null) dispositivoUSB.ResetDevice();
            FecharComunicacaoPorta();
        }

        public void DisposeDevice()
        {
            FecharComunicacaoPorta();
            if (contextoUSB != null)
            {
                contextoUSB.Dispose();
                contextoUSB = null;
            }
        }

        public void StopComm()
        {
            bstop = true;
        }

        public void StartComm()
        {
            bstop = false;
        }

        private void Escrever(byte[] dados)
        {
            switch (tipoComunicacao)
            {
                case ETipoComunicacao.TCPIP:
                    // What is left of an earlier reply that came too late is dropped first.
                    while (clienteTCP.Available > 0) fluxoTCP.ReadByte();
                    fluxoTCP.Write(dados, 0, dados.Length);
                    break;
                case ETipoComunicacao.USB:
                    int escritos;
                    escritorUSB.Write(dados, 1000, out escritos);
                    break;
                default:
                    portaSerial.DiscardInBuffer();
                    portaSerial.Write(dados, 0, dados.Length);
                    break;
            }
        }

        /// <summary>
        /// Waits at most the given milliseconds and returns the bytes read, 0 when none came.
        /// </summary>
        private int Ler(byte[] buffer, int milissegundos)
        {
            switch (tipoComunicacao)
            {
                case ETipoComunicacao.TCPIP:
                    if (!clienteTCP.Client.Poll(milissegundos * 1000, SelectMode.SelectRead)) return 0;
                    int lidos = fluxoTCP.Read(buffer, 0, buffer.Length);
                    if (lidos == 0) throw new IOException("Conexão encerrada pelo concentrador.");
                    return lidos;
                case ETipoComunicacao.USB:
                    int recebidos;
                    leitorUSB.Read(buffer, milissegundos, out recebidos);
                    return recebidos;
                default:
                    portaSerial.ReadTimeout = milissegundos;
                    try
                    {
                        return portaSerial.Read(buffer, 0, buffer.Length);
                    }
                    catch (TimeoutException)
                    {
                        return 0;
                    }
            }
        }

        #endregion

        #region Comunicação

        /// <summary>
        /// Sends ByteArray and reads one reply frame into BytesRecebidos and RetornoComunicacao.
        /// Returns true when a whole frame with the letters strComando came back within timeout
        /// seconds. A port that cannot be opened throws.
        /// </summary>
        public bool ComunicacaoConcentrador(string strComando, int timeout = 1, bool abrirConexao = true, bool fecharConexao = true)
        {
            try
            {
                if (abrirConexao) AbrirComunicacaoPorta();

                BytesRecebidos = new List<byte>();
                RetornoComunicacao = string.Empty;

                // After StopComm nothing is sent until StartComm.
                TX = true;
                if (!bstop) Escrever(ByteArray);
                TX = false;

                RX = true;
                byte[] buffer = new byte[512];
                DateTime limite = DateTime.Now.AddSeconds(timeout);
                while (!bstop && !QuadroCompleto() && DateTime.Now < limite)
                {
                    int lidos = Ler(buffer, 50);
                    for (int i = 0; i < lidos && !QuadroCompleto(); i++)
                    {
                        // Anything before the '<' that starts a frame is noise.
                        if (BytesRecebidos.Count == 0 && buffer[i] != '<') continue;
                        BytesRecebidos.Add(buffer[i]);
                    }
                }
                RX = false;

                char[] caracteres = new char[BytesRecebidos.Count];
                for (int i = 0; i < BytesRecebidos.Count; i++)
                {
                    caracteres[i] = Convert.ToChar(BytesRecebidos[i]);
                }
                RetornoComunicacao = new string(caracteres);
                ErroDeComunicacao = !(QuadroCompleto() && BytesRecebidos[BytesRecebidos.Count - 1] == '>' && RetornoComunicacao.Substring(3, 2).Equals(strComando));
                return !ErroDeComunicacao;
            }
            catch (Exception ex)
            {
                TX = false;
                RX = false;
                ErroDeComunicacao = true;
                fecharConexao = true;
                string mensagem;
                if (ex.Message.Contains("Erro:"))
                    mensagem = ex.Message;
                else
                    mensagem = operacao.GetMensagemDeErro(ex, "Erro na comunicação com o concentrador", GetType().Namespace, GetType().ToString(), "ComunicacaoConcentrador");

                throw new Exception(mensagem);
            }
            finally
            {
                if (fecharConexao) FecharComunicacaoPorta();
            }
        }

        /// <summary>
        /// A frame is whole once it holds 8 bytes plus the data length given at [5]; the end is
        /// found by length because a check byte can equal '>'.
        /// </summary>
        private bool QuadroCompleto()
        {
            return BytesRecebidos.Count >= 6 && BytesRecebidos.Count >= 8 + BytesRecebidos[5];
        }

        /// <summary>
        /// Asks the controller for its test frame "TE", which it answers with no data.
        /// </summary>
        public EStatusDaComunicacaoConcentrador TestarComunicacao()
        {
            string comando = "TE";
            SetInicioDoFrame(comando, 0);
            SetFimDoFrame();

            try
            {
                AbrirComunicacaoPorta();
            }
            catch (Exception)
            {
                return EStatusDaComunicacaoConcentrador.FalhaNaPorta;
            }

            try
            {
                if (ComunicacaoConcentrador(comando, 1, false, true) && VerifiqueSeRetornoEhValido(comando))
                    return EStatusDaComunicacaoConcentrador.OK;

                // Nothing at all means the controller is silent; a frame that fails the checks
                // means the line is corrupting it.
                return BytesRecebidos.Count == 0 ? EStatusDaComunicacaoConcentrador.ConcentradorNaoResponde : EStatusDaComunicacaoConcentrador.FalhaNaComunicacao;
            }
            catch (Exception)
            {
                return EStatusDaComunicacaoConcentrador.FalhaNaComunicacao;
            }
        }

        /// <summary>
        /// Tells whether the port opens, without asking the controller anything. A port that was
        /// closed is closed again.
        /// </summary>
        public EStatusDaComunicacaoConcentrador StatusConnection()
        {
            bool aberta = clienteTCP != null || portaSerial != null || dispositivoUSB != null;
            try
            {
                AbrirComunicacaoPorta();
                return EStatusDaComunicacaoConcentrador.OK;
            }
            catch (Exception)
            {
                return EStatusDaComunicacaoConcentrador.FalhaNaPorta;
            }
            finally
            {
                if (!aberta) FecharComunicacaoPorta();
            }
        }

        #endregion

        #region Métodos Auxiliares

        /// <summary>
        /// XOR of every byte but the last two, which are the check and '>' of a whole frame (or
        /// still zero in a request being built).
        /// </summary>
        internal byte GetCheck(IList<byte> bytes)
        {
            byte check = 0;
            for (int i = 0; i < bytes.Count - 2; i++)
            {
                check ^= bytes[i];
            }
            return check;
        }

        private void SetInicioDoFrame(string comando, int tamanhoDados)
        {
            ByteArray = new byte[8 + tamanhoDados];
            ByteArray[0] = Convert.ToByte('<'); //STX 1 60 3C
            ByteArray[1] = Convert.ToByte('C');
            ByteArray[2] = Convert.ToByte(Concentrador);
            ByteArray[3] = Convert.ToByte(comando[0]);
            ByteArray[4] = Convert.ToByte(comando[1]);
            ByteArray[5] = Convert.ToByte(tamanhoDados);  //Número de bytes restantes dessa ordem
        }

        private void SetFimDoFrame()
        {
            ByteArray[ByteArray.Length - 2] = GetCheck(ByteArray); //CHECK
            ByteArray[ByteArray.Length - 1] = Convert.ToByte('>'); //ETX 1 62 3E
        }

        private bool VerifiqueSeRetornoEhValido(string comando)
        {
            return BytesRecebidos.Count >= 8 && GetCheck(BytesRecebidos) == BytesRecebidos[BytesRecebidos.Count - 2] && RetornoComunicacao.Substring(3, 2).Equals(comando);
        }

        /// <summary>
        /// Sends the set command already in ByteArray once and returns the status of the "SC"
        /// acknowledgement that echoes its letters at [6][7]; ErroNoProcessamento without one.
        /// There is no retry: a preset whose acknowledgement was lost would be carried out twice.
        /// </summary>
        private EStatusComando AguardeConfirmacaoDoConcentrador(string comando)
        {
            //Enviar comando
            if (ComunicacaoConcentrador("SC", 2, true, true) && VerifiqueSeRetornoEhValido("SC") && BytesRecebidos.Count >= 11 && RetornoComunicacao.Substring(6, 2).Equals(comando))
            {
                return GetStatusProcessamento(RetornoComunicacao[8].ToString());
            }
            return EStatusComando.ErroNoProcessamento;
        }

        /// <summary>
        /// Reads quantidadeDeBytes BCD bytes of the reply from index inicio as one number: 00 00
        /// 25 99 gives 2599.
        /// </summary>
        private long GetNumeroBCD(int inicio, int quantidadeDeBytes)
        {
            long numero = 0;
            for (int i = 0; i < quantidadeDeBytes; i++)
            {
                numero = (numero * 100) + operacao.BCDToInt(BytesRecebidos[inicio + i]);
            }
            return numero;
        }

        /// <summary>
        /// quantidade bytes of the reply from index inicio as one big-endian number: 0x0B 0xB8
        /// gives 3000.
        /// </summary>
        private long GetInteiroDoRetorno(int inicio, int quantidade)
        {
            long valor = 0;
            for (int i = inicio; i < inicio + quantidade; i++)
                valor = (valor << 8) | BytesRecebidos[i];
            return valor;
        }

        /// <summary>
        /// A whole number of units as text with casas decimals, a comma and no thousands
        /// separator, whatever the culture: 12345678 with 3 gives "12345,678".
        /// </summary>
        private string GetTextoDecimal(long valor, int casas)
        {
            long divisor = (long)Math.Pow(10, casas);
            return string.Format("{0},{1}", valor / divisor, (valor % divisor).ToString().PadLeft(casas, '0'));
        }

        private EStatusComando GetStatusProcessamento(string status)
        {
            switch (status)
            {
                case "s":
                    return EStatusComando.ComandoProcessadoComSucesso;
                case "p":
                    return EStatusComando.ErroDeParametro;
                default:
                    return EStatusComando.ErroNoProcessamento;
            }
        }

        /// <summary>
        /// Table-file replies use the firmware characters: 'S' success, 'T' too large and 'D'
        /// size mismatch are parameter errors, like 'p'.
        /// </summary>
        private EStatusComando GetStatusGravacaoArqTab(string status)
        {
            switch (status)
            {
                case "S":
                case "s":
                    return EStatusComando.ComandoProcessadoComSucesso;
                case "T":
                case "D":
                case "p":
                    return EStatusComando.ErroDeParametro;
                default:
                    return EStatusComando.ErroNoProcessamento;
            }
        }

        private DateTime GetDataEHora(int ano, int mes, int dia, int hora, int minuto, int segundo)
        {
            try
            {
                return new DateTime(ano, mes, dia, hora, minuto, segundo);
            }
            catch (ArgumentOutOfRangeException)
            {
                return DateTime.MinValue;
            }
        }

        private string CleanString(string texto)
        {
            string limpo = string.Empty;
            foreach (char caractere in texto)
            {
                if (!char.IsControl(caractere)) limpo += caractere;
            }
            return limpo.Trim();
        }

        /// <summary>
        /// A card code as the hex digits of four bytes, one character per byte as in
        /// RetornoComunicacao: 00 00 1A 2B gives "00001A2B".
        /// </summary>
        private string GetCodigoDoCartao(string bytes)
        {
            return string.Format("{0:X2}{1:X2}{2:X2}{3:X2}", Convert.ToByte(bytes[0]), Convert.ToByte(bytes[1]), Convert.ToByte(bytes[2]), Convert.ToByte(bytes[3]));
        }

        /// <summary>
        /// A card record of 15 characters: 4 code bytes, 10 name characters (NUL padded) and the
        /// level. An all-zero code is an empty slot.
        /// </summary>
        private Cartao SetCartaoNomeNivel(string retorno)
        {
            string codigo = GetCodigoDoCartao(retorno);
            if (codigo.Equals("00000000")) return null;

            return new Cartao
            {
                Codigo = codigo,
                Nome = CleanString(retorno.Substring(4, 10).Replace("\0", "")),
                Nivel = Convert.ToInt16(retorno[14])
            };
        }

        #endregion
    }
}
