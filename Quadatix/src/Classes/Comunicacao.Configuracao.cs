using Quadatix.Enumeracoes;
using Quadatix.Estruturas_de_Dados;

namespace Quadatix.Classes
{
    using System;
    using System.Collections.Generic;
    using System.IO;

    public partial class Comunicacao : Interfaces.IComunicacaoQuadatix, Interfaces.IComunicacao
    {
        #region Métodos Privados

        /// <summary>
        /// Sends a set command with the data given and returns the status of its "SC"
        /// acknowledgement. ErroNoProcessamento when no accepted acknowledgement comes back.
        /// </summary>
        private EStatusComando EnvieConfiguracao(string comando, byte[] dados)
        {
            SetInicioDoFrame(comando, dados.Length);
            Array.Copy(dados, 0, ByteArray, 6, dados.Length);
            SetFimDoFrame();

            return AguardeConfirmacaoDoConcentrador(comando);
        }

        /// <summary>
        /// Sends a get command and tells whether a valid reply with tamanhoResposta data bytes
        /// came back under the same letters. A one-byte 'p' (a code the controller doesn't have)
        /// is not accepted.
        /// </summary>
        private bool EnvieConsulta(string comando, byte[] dados, int tamanhoResposta)
        {
            SetInicioDoFrame(comando, dados.Length);
            Array.Copy(dados, 0, ByteArray, 6, dados.Length);
            SetFimDoFrame();

            //Enviar comando
            return ComunicacaoConcentrador(comando, 2, true, true) && VerifiqueSeRetornoEhValido(comando) && BytesRecebidos[5] == tamanhoResposta;
        }

        /// <summary>
        /// Text in a fixed-length field: cut to tamanho and padded with NULs. A null text is sent
        /// empty, and a character above 255 makes Convert.ToByte throw.
        /// </summary>
        private byte[] GetBytesDoTexto(string texto, int tamanho)
        {
            byte[] bytes = new byte[tamanho];
            texto = texto ?? string.Empty;
            for (int i = 0; i < Math.Min(texto.Length, tamanho); i++)
            {
                bytes[i] = Convert.ToByte(texto[i]);
            }
            return bytes;
        }

        /// <summary>
        /// A fixed-length text field of the reply, without its NUL padding.
        /// </summary>
        private string GetTextoDoRetorno(int inicio, int tamanho)
        {
            return CleanString(RetornoComunicacao.Substring(inicio, tamanho));
        }

        /// <summary>
        /// Dotted text to four bytes, so "10.1.1.200" gives 10 1 1 200. An empty address (as with
        /// DHCP) goes out as 0.0.0.0.
        /// </summary>
        private byte[] GetBytesDoEnderecoIP(string endereco)
        {
            if (string.IsNullOrEmpty(endereco)) return new byte[4];

            string[] partes = endereco.Split('.');
            byte[] bytes = new byte[4];
            for (int i = 0; i < 4; i++)
            {
                bytes[i] = byte.Parse(partes[i]);
            }
            return bytes;
        }

        private string GetEnderecoIPDoRetorno(int inicio)
        {
            return string.Format("{0}.{1}.{2}.{3}", BytesRecebidos[inicio], BytesRecebidos[inicio + 1], BytesRecebidos[inicio + 2], BytesRecebidos[inicio + 3]);
        }

        /// <summary>
        /// The one parser of "SN" for both forms of GetConfiguracaoServidorSMTP. Only Endereco and
        /// Porta are touched; both become null when no valid reply comes back.
        /// </summary>
        private void LeiaServidorSMTP(ref SConfiguracaoEmail configuracao)
        {
            // Reply: address (50 characters, NUL padded) and port (2 bytes).
            bool valido = EnvieConsulta("SN", new byte[0], 52);
            configuracao.Endereco = valido ? GetTextoDoRetorno(6, 50) : null;
            configuracao.Porta = valido ? GetInteiroDoRetorno(56, 2).ToString() : null;
        }

        /// <summary>
        /// The one parser of "SV" for both forms of GetConfiguracaoUsuarioSMTP. The text fields
        /// become null and Autenticacao false when no valid reply comes back.
        /// </summary>
        private void LeiaUsuarioSMTP(ref SConfiguracaoEmail configuracao)
        {
            // Reply: user (50), password (20), authentication (1 = on), station id (30).
            bool valido = EnvieConsulta("SV", new byte[0], 101);
            configuracao.Usuario = valido ? GetTextoDoRetorno(6, 50) : null;
            configuracao.Senha = valido ? GetTextoDoRetorno(56, 20) : null;
            configuracao.Autenticacao = valido && BytesRecebidos[76] != 0;
            configuracao.IdentificacaoPosto = valido ? GetTextoDoRetorno(77, 30) : null;
        }

        /// <summary>
        /// Sends one "FW" frame and returns the status character of the reply's first data byte,
        /// which is the value of EStatusGravacaoFirmware itself ('S' success, 'C' still computing
        /// the check...). semResposta is returned when no valid reply comes back.
        /// </summary>
        private EStatusGravacaoFirmware EnvieComandoDeFirmware(byte[] dados, bool abrirEFecharConexao, EStatusGravacaoFirmware semResposta)
        {
            string comando = "FW";

            SetInicioDoFrame(comando, dados.Length);
            Array.Copy(dados, 0, ByteArray, 6, dados.Length);
            SetFimDoFrame();

            //Enviar comando
            if (ComunicacaoConcentrador(comando, 2, abrirEFecharConexao, abrirEFecharConexao) && VerifiqueSeRetornoEhValido(comando))
            {
                return (EStatusGravacaoFirmware)RetornoComunicacao[6];
            }
            return semResposta;
        }

        #endregion

        #region TCPIP

        public EStatusComando SetConfiguracaoLan(SConfiguracaoTCPIP configuracao)
        {
            try
            {
                // 19 data bytes: IP, mask, gateway and DNS (4 bytes each), port (2 bytes, high
                // first) and DHCP (1 = on).
                List<byte> dados = new List<byte>();
                dados.AddRange(GetBytesDoEnderecoIP(configuracao.EnderecoIP));
                dados.AddRange(GetBytesDoEnderecoIP(configuracao.Mascara));
                dados.AddRange(GetBytesDoEnderecoIP(configuracao.Gateway));
                dados.AddRange(GetBytesDoEnderecoIP(configuracao.DNS));
                dados.AddRange(operacao.LongTo2BytesRepresentation(long.Parse(configuracao.Porta)));
                dados.Add(Convert.ToByte(configuracao.DHCP ? 1 : 0));

                return EnvieConfiguracao("IP", dados.ToArray());
            }
            catch (Exception ex)
            {
                string mensagem;
                if (ex.Message.Contains("Erro:"))
                    mensagem = ex.Message;
                else
                    mensagem = operacao.GetMensagemDeErro(ex, "Erro ao configurar a rede do concentrador", GetType().Namespace, GetType().ToString(), "SetConfiguracaoLan");

                throw new Exception(mensagem);
            }
        }

        /// <summary>
        /// Returns an empty configuration (null texts) when no valid reply comes back.
        /// </summary>
        public SConfiguracaoTCPIP GetConfiguracaoLan()
        {
            try
            {
                SConfiguracaoTCPIP configuracao = new SConfiguracaoTCPIP();

                // The reply has the same 19 bytes that SetConfiguracaoLan sends.
                if (EnvieConsulta("IL", new byte[0], 19))
                {
                    configuracao.EnderecoIP = GetEnderecoIPDoRetorno(6);
                    configuracao.Mascara = GetEnderecoIPDoRetorno(10);
                    configuracao.Gateway = GetEnderecoIPDoRetorno(14);
                    configuracao.DNS = GetEnderecoIPDoRetorno(18);
                    configuracao.Porta = GetInteiroDoRetorno(22, 2).ToString();
                    configuracao.DHCP = BytesRecebidos[24] != 0;
                }
                return configuracao;
            }
            catch (Exception ex)
            {
                string mensagem;
                if (ex.Message.Contains("Erro:"))
                    mensagem = ex.Message;
                else
                    mensagem = operacao.GetMensagemDeErro(ex, "Erro ao ler a configuração de rede do concentrador", GetType().Namespace, GetType().ToString(), "GetConfiguracaoLan");

                throw new Exception(mensagem);
            }
        }

        #endregion

        #region Email

        public EStatusComando SetConfiguracaoServidorSMTP(SConfiguracaoEmail configuracao)
        {
            try
            {
                // 52 data bytes: the server address (50 characters, NUL padded) and the port (2
                // bytes, high first). A port that is not a number throws.
                List<byte> dados = new List<byte>();
                dados.AddRange(GetBytesDoTexto(configuracao.Endereco, 50));
                dados.AddRange(operacao.LongTo2BytesRepresentation(long.Parse(configuracao.Porta)));

                return EnvieConfiguracao("SM", dados.ToArray());
            }
            catch (Exception ex)
            {
                string mensagem;
                if (ex.Message.Contains("Erro:"))
                    mensagem = ex.Message;
                else
                    mensagem = operacao.GetMensagemDeErro(ex, "Erro ao configurar o servidor SMTP", GetType().Namespace, GetType().ToString(), "SetConfiguracaoServidorSMTP");

                throw new Exception(mensagem);
            }
        }

        /// <summary>
        /// Fills Endereco and Porta of the structure passed; its other fields are kept.
        /// </summary>
        public void GetConfiguracaoServidorSMTP(ref SConfiguracaoEmail configuracao)
        {
            try
            {
                LeiaServidorSMTP(ref configuracao);
            }
            catch (Exception ex)
            {
                string mensagem;
                if (ex.Message.Contains("Erro:"))
                    mensagem = ex.Message;
                else
                    mensagem = operacao.GetMensagemDeErro(ex, "Erro ao ler a configuração do servidor SMTP", GetType().Namespace, GetType().ToString(), "GetConfiguracaoServidorSMTP");

                throw new Exception(mensagem);
            }
        }

        public SConfiguracaoEmail GetConfiguracaoServidorSMTP2()
        {
            try
            {
                SConfiguracaoEmail configuracao = new SConfiguracaoEmail();
                LeiaServidorSMTP(ref configuracao);
                return configuracao;
            }
            catch (Exception ex)
            {
                string mensagem;
                if (ex.Message.Contains("Erro:"))
                    mensagem = ex.Message;
                else
                    mensagem = operacao.GetMensagemDeErro(ex, "Erro ao ler a configuração do servidor SMTP", GetType().Namespace, GetType().ToString(), "GetConfiguracaoServidorSMTP2");

                throw new Exception(mensagem);
            }
        }

        public EStatusComando SetConfiguracaoUsuarioSMTP(SConfiguracaoEmail configuracao)
        {
            try
            {
                // 101 data bytes: user (50), password (20), authentication (1 = on) and the
                // station id (30), the texts NUL padded.
                List<byte> dados = new List<byte>();
                dados.AddRange(GetBytesDoTexto(configuracao.Usuario, 50));
                dados.AddRange(GetBytesDoTexto(configuracao.Senha, 20));
                dados.Add(Convert.ToByte(configuracao.Autenticacao ? 1 : 0));
                dados.AddRange(GetBytesDoTexto(configuracao.IdentificacaoPosto, 30));

                return EnvieConfiguracao("SU", dados.ToArray());
            }
            catch (Exception ex)
            {
                string mensagem;
                if (ex.Message.Contains("Erro:"))
                    mensagem = ex.Message;
                else
                    mensagem = operacao.GetMensagemDeErro(ex, "Erro ao configurar o usuário SMTP", GetType().Namespace, GetType().ToString(), "SetConfiguracaoUsuarioSMTP");

                throw new Exception(mensagem);
            }
        }

        /// <summary>
        /// Fills Usuario, Senha, Autenticacao and IdentificacaoPosto of the structure passed;
        /// Endereco and Porta are kept.
        /// </summary>
        public void GetConfiguracaoUsuarioSMTP(ref SConfiguracaoEmail configuracao)
        {
            try
            {
                LeiaUsuarioSMTP(ref configuracao);
            }
            catch (Exception ex)
            {
                string mensagem;
                if (ex.Message.Contains("Erro:"))
                    mensagem = ex.Message;
                else
                    mensagem = operacao.GetMensagemDeErro(ex, "Erro ao ler a configuração do usuário SMTP", GetType().Namespace, GetType().ToString(), "GetConfiguracaoUsuarioSMTP");

                throw new Exception(mensagem);
            }
        }

        public SConfiguracaoEmail GetConfiguracaoUsuarioSMTP2()
        {
            try
            {
                SConfiguracaoEmail configuracao = new SConfiguracaoEmail();
                LeiaUsuarioSMTP(ref configuracao);
                return configuracao;
            }
            catch (Exception ex)
            {
                string mensagem;
                if (ex.Message.Contains("Erro:"))
                    mensagem = ex.Message;
                else
                    mensagem = operacao.GetMensagemDeErro(ex, "Erro ao ler a configuração do usuário SMTP", GetType().Namespace, GetType().ToString(), "GetConfiguracaoUsuarioSMTP2");

                throw new Exception(mensagem);
            }
        }

        public EStatusComando SetDestinatarioSMTP(SDestinatarioSMTP destinatario)
        {
            try
            {
                // 52 data bytes: code, type ('P' the station, 'T' the technical staff) and the
                // e-mail (50 characters, NUL padded). A code above 255 throws.
                List<byte> dados = new List<byte>();
                dados.Add(Convert.ToByte(destinatario.Codigo));
                dados.Add(Convert.ToByte(destinatario.Tipo));
                dados.AddRange(GetBytesDoTexto(destinatario.Email, 50));

                return EnvieConfiguracao("DE", dados.ToArray());
            }
            catch (Exception ex)
            {
                string mensagem;
                if (ex.Message.Contains("Erro:"))
                    mensagem = ex.Message;
                else
                    mensagem = operacao.GetMensagemDeErro(ex, "Erro ao cadastrar o destinatário de e-mail", GetType().Namespace, GetType().ToString(), "SetDestinatarioSMTP");

                throw new Exception(mensagem);
            }
        }

        /// <summary>
        /// Returns an empty recipient (Codigo 0, Email null) when no valid reply comes back. A
        /// code with no e-mail stored comes back with an empty Email.
        /// </summary>
        public SDestinatarioSMTP GetDestinatarioSMTP(int codigo, char Tipo)
        {
            try
            {
                SDestinatarioSMTP destinatario = new SDestinatarioSMTP();

                // Request: code and type. Reply: the same two bytes and the e-mail (50). A reply
                // for another code or type is not accepted.
                if (EnvieConsulta("DL", new byte[] { Convert.ToByte(codigo), Convert.ToByte(Tipo) }, 52) &&
                    BytesRecebidos[6] == codigo && RetornoComunicacao[7] == Tipo)
                {
                    destinatario.Codigo = codigo;
                    destinatario.Tipo = Tipo;
                    destinatario.Email = GetTextoDoRetorno(8, 50);
                }
                return destinatario;
            }
            catch (Exception ex)
            {
                string mensagem;
                if (ex.Message.Contains("Erro:"))
                    mensagem = ex.Message;
                else
                    mensagem = operacao.GetMensagemDeErro(ex, "Erro ao ler o destinatário de e-mail", GetType().Namespace, GetType().ToString(), "GetDestinatarioSMTP");

                throw new Exception(mensagem);
            }
        }

        #endregion

        #region Combustivel

        public EStatusComando SetTipoCombustivel(SCombustivel combustivel)
        {
            try
            {
                // 22 data bytes: code, group and the description (20 characters, NUL padded).
                List<byte> dados = new List<byte>();
                dados.Add(Convert.ToByte(combustivel.Codigo));
                dados.Add(Convert.ToByte(combustivel.Grupo));
                dados.AddRange(GetBytesDoTexto(combustivel.Descricao, 20));

                return EnvieConfiguracao("CO", dados.ToArray());
            }
            catch (Exception ex)
            {
                string mensagem;
                if (ex.Message.Contains("Erro:"))
                    mensagem = ex.Message;
                else
                    mensagem = operacao.GetMensagemDeErro(ex, "Erro ao cadastrar o tipo de combustível", GetType().Namespace, GetType().ToString(), "SetTipoCombustivel");

                throw new Exception(mensagem);
            }
        }

        /// <summary>
        /// ErroLeitura is set when no valid reply comes back, which includes the one-byte 'p' the
        /// controller gives for a code it doesn't have.
        /// </summary>
        public SCombustivel GetTipoCombustivel(int codigo)
        {
            try
            {
                SCombustivel combustivel = new SCombustivel { Codigo = codigo, ErroLeitura = true };

                // Request: the code. Reply: code, group and description (20).
                if (EnvieConsulta("CQ", new byte[] { Convert.ToByte(codigo) }, 22) && BytesRecebidos[6] == codigo)
                {
                    combustivel.Grupo = BytesRecebidos[7];
                    combustivel.Descricao = GetTextoDoRetorno(8, 20);
                    combustivel.ErroLeitura = false;
                }
                return combustivel;
            }
            catch (Exception ex)
            {
                string mensagem;
                if (ex.Message.Contains("Erro:"))
                    mensagem = ex.Message;
                else
                    mensagem = operacao.GetMensagemDeErro(ex, "Erro ao ler o tipo de combustível", GetType().Namespace, GetType().ToString(), "GetTipoCombustivel");

                throw new Exception(mensagem);
            }
        }

        #endregion

        #region Horario Envio Totais

        public EStatusComando SetHorarioEnvioTotais(SHorarioEnvioTotais horario)
        {
            try
            {
                // 3 data bytes: code, then hour and minute in BCD, so 10:12 goes out as 0x10 0x12.
                byte[] dados = new byte[3];
                dados[0] = Convert.ToByte(horario.Codigo);
                dados[1] = operacao.IntToBCD(horario.Hora);
                dados[2] = operacao.IntToBCD(horario.Minuto);

                return EnvieConfiguracao("HT", dados);
            }
            catch (Exception ex)
            {
                string mensagem;
                if (ex.Message.Contains("Erro:"))
                    mensagem = ex.Message;
                else
                    mensagem = operacao.GetMensagemDeErro(ex, "Erro ao configurar o horário de envio dos totais", GetType().Namespace, GetType().ToString(), "SetHorarioEnvioTotais");

                throw new Exception(mensagem);
            }
        }

        /// <summary>
        /// Returns Codigo 0 when no valid reply comes back (a code with no schedule included).
        /// </summary>
        public SHorarioEnvioTotais GetHorarioEnvioTotais(int codigo)
        {
            try
            {
                SHorarioEnvioTotais horario = new SHorarioEnvioTotais();

                // Request: the code. Reply: code, hour and minute in BCD.
                if (EnvieConsulta("HL", new byte[] { Convert.ToByte(codigo) }, 3) && BytesRecebidos[6] == codigo)
                {
                    horario.Codigo = codigo;
                    horario.Hora = operacao.BCDToInt(BytesRecebidos[7]);
                    horario.Minuto = operacao.BCDToInt(BytesRecebidos[8]);
                }
                return horario;
            }
            catch (Exception ex)
            {
                string mensagem;
                if (ex.Message.Contains("Erro:"))
                    mensagem = ex.Message;
                else
                    mensagem = operacao.GetMensagemDeErro(ex, "Erro ao ler o horário de envio dos totais", GetType().Namespace, GetType().ToString(), "GetHorarioEnvioTotais");

                throw new Exception(mensagem);
            }
        }

        #endregion

        #region Firmware

        // All four are "FW" frames whose first data byte says the step ('I' start, 'P' packet,
        // 'F' stop, 'E' execute); the reply is an "FW" frame whose first data byte is the status.
        // With no valid reply a packet gives PerdaDePacote, so that a caller resends it (PellaRia
        // does so up to four times), and the other steps ProcessoCancelado.

        public EStatusGravacaoFirmware StartGravacaoFirmware(long tamanhoArquivo)
        {
            try
            {
                // 'I' and the size of the whole image in 4 bytes, high first.
                List<byte> dados = new List<byte> { Convert.ToByte('I') };
                dados.AddRange(operacao.LongTo4BytesRepresentation(tamanhoArquivo));

                return EnvieComandoDeFirmware(dados.ToArray(), true, EStatusGravacaoFirmware.ProcessoCancelado);
            }
            catch (Exception ex)
            {
                string mensagem;
                if (ex.Message.Contains("Erro:"))
                    mensagem = ex.Message;
                else
                    mensagem = operacao.GetMensagemDeErro(ex, "Erro ao iniciar a gravação do firmware", GetType().Namespace, GetType().ToString(), "StartGravacaoFirmware");

                throw new Exception(mensagem);
            }
        }

        /// <summary>
        /// With ReabrirConexao the connection is opened and closed around this packet; without it
        /// the caller keeps the port open (AbrirComunicacaoPorta/FecharComunicacaoPorta) for the
        /// whole upload.
        /// </summary>
        public EStatusGravacaoFirmware SendPacoteFirmware(byte[] buffer, int indexPacote, bool ReabrirConexao)
        {
            try
            {
                // 'P', the packet index in one byte and the data, so a buffer holds at most 253
                // bytes. The index wraps after 255, as the controller counts the packets.
                List<byte> dados = new List<byte> { Convert.ToByte('P'), (byte)(indexPacote & 0xFF) };
                dados.AddRange(buffer);

                return EnvieComandoDeFirmware(dados.ToArray(), ReabrirConexao, EStatusGravacaoFirmware.PerdaDePacote);
            }
            catch (Exception ex)
            {
                string mensagem;
                if (ex.Message.Contains("Erro:"))
                    mensagem = ex.Message;
                else
                    mensagem = operacao.GetMensagemDeErro(ex, "Erro ao enviar o pacote " + indexPacote + " do firmware", GetType().Namespace, GetType().ToString(), "SendPacoteFirmware");

                throw new Exception(mensagem);
            }
        }

        public EStatusGravacaoFirmware StopGravacaoFirmware()
        {
            try
            {
                return EnvieComandoDeFirmware(new byte[] { Convert.ToByte('F') }, true, EStatusGravacaoFirmware.ProcessoCancelado);
            }
            catch (Exception ex)
            {
                string mensagem;
                if (ex.Message.Contains("Erro:"))
                    mensagem = ex.Message;
                else
                    mensagem = operacao.GetMensagemDeErro(ex, "Erro ao encerrar a gravação do firmware", GetType().Namespace, GetType().ToString(), "StopGravacaoFirmware");

                throw new Exception(mensagem);
            }
        }

        /// <summary>
        /// Sends once. CalculandoCheck means the controller is still checking the image, and the
        /// caller asks again.
        /// </summary>
        public EStatusGravacaoFirmware ExecuteFirmware()
        {
            try
            {
                return EnvieComandoDeFirmware(new byte[] { Convert.ToByte('E') }, true, EStatusGravacaoFirmware.ProcessoCancelado);
            }
            catch (Exception ex)
            {
                string mensagem;
                if (ex.Message.Contains("Erro:"))
                    mensagem = ex.Message;
                else
                    mensagem = operacao.GetMensagemDeErro(ex, "Erro ao executar o firmware", GetType().Namespace, GetType().ToString(), "ExecuteFirmware");

                throw new Exception(mensagem);
            }
        }

        #endregion

        #region Logs

        /// <summary>
        /// Reads the controller's log chunk by chunk into the file, which is created (or
        /// overwritten) once the controller accepts the start. ComandoProcessadoComSucesso when the
        /// end of the log is reached.
        /// </summary>
        public EStatusComando GraveLogDoQuadatix(string caminhoDoArquivo)
        {
            try
            {
                EStatusComando status = InicieALeituraDoLog();
                if (status != EStatusComando.ComandoProcessadoComSucesso)
                    return status;

                using (FileStream arquivo = File.Create(caminhoDoArquivo))
                {
                    while (!bstop)
                    {
                        string comando = "LG";

                        SetInicioDoFrame(comando, 1);
                        ByteArray[6] = Convert.ToByte('L');
                        SetFimDoFrame();

                        //Enviar comando
                        if (!ComunicacaoConcentrador(comando, 1, true, true) || !VerifiqueSeRetornoEhValido(comando))
                            return EStatusComando.ErroNoProcessamento;

                        // Reply: the reading status, then for 'L' the chunk's bytes (the rest of
                        // the data field).
                        switch (GetStatusDaLeituraDoConcentrador(RetornoComunicacao[6]))
                        {
                            case EStatusLeituraDoConcentrador.SeguirComLeitura:
                                arquivo.Write(BytesRecebidos.ToArray(), 7, BytesRecebidos[5] - 1);
                                // The controller serves the next chunk only after this one is
                                // confirmed.
                                if (!ConfirmeRecebimentoDoLog())
                                    return EStatusComando.ErroNoProcessamento;
                                break;
                            case EStatusLeituraDoConcentrador.FimDoArquivo:
                                return EStatusComando.ComandoProcessadoComSucesso;
                            case EStatusLeituraDoConcentrador.ErroDeParametro:
                                return EStatusComando.ErroDeParametro;
                            default:
                                return EStatusComando.ErroNoProcessamento;
                        }
                    }
                }

                // Stopped by StopComm before the end of the log.
                return EStatusComando.ErroNoProcessamento;
            }
            catch (Exception ex)
            {
                string mensagem;
                if (ex.Message.Contains("Erro:"))
                    mensagem = ex.Message;
                else
                    mensagem = operacao.GetMensagemDeErro(ex, "Erro ao gravar o log do concentrador", GetType().Namespace, GetType().ToString(), "GraveLogDoQuadatix");

                throw new Exception(mensagem);
            }
        }

        #endregion
    }
}
