using System;

namespace Quadatix.Classes
{
    public partial class Comunicacao
    {
        #region Métodos Privados

        /// <summary>
        /// Three bytes from inicio as a dotted version, so bytes 3, 2, 7 give "3.2.7".
        /// </summary>
        private string LeiaVersaoDoConcentrador(int inicio)
        {
            return string.Format("{0}.{1}.{2}", BytesRecebidos[inicio], BytesRecebidos[inicio + 1], BytesRecebidos[inicio + 2]);
        }

        /// <summary>
        /// One data byte: 'I' starts the Wi-TAG registration, 'F' stops it and 'L' clears the
        /// registered tags. The controller acknowledges with "WT".
        /// </summary>
        private Enumeracoes.EStatusComando SetCadastroWiTag(char acao, string metodo)
        {
            try
            {
                string comando = "WT";
                SetInicioDoFrame(comando, 1);
                ByteArray[6] = Convert.ToByte(acao);
                SetFimDoFrame();

                return AguardeConfirmacaoDoConcentrador(comando);
            }
            catch (Exception ex)
            {
                string mensagem;
                if (ex.Message.Contains("Erro:"))
                    mensagem = ex.Message;
                else
                    mensagem = operacao.GetMensagemDeErro(ex, "Erro ao comandar o cadastro de Wi-TAG", GetType().Namespace, GetType().ToString(), metodo);

                throw new Exception(mensagem);
            }
        }

        #endregion

        #region Concentrador

        /// <summary>
        /// The serial number goes out as text, one byte per character. The controller answers a
        /// parameter error for an empty number or one longer than ten characters.
        /// </summary>
        public Enumeracoes.EStatusComando SetNumeroSerieConcentrador(string numeroSerie)
        {
            try
            {
                string comando = "NS";
                SetInicioDoFrame(comando, numeroSerie.Length);
                for (int i = 0; i < numeroSerie.Length; i++)
                {
                    ByteArray[6 + i] = Convert.ToByte(numeroSerie[i]);
                }
                SetFimDoFrame();

                return AguardeConfirmacaoDoConcentrador(comando);
            }
            catch (Exception ex)
            {
                string mensagem;
                if (ex.Message.Contains("Erro:"))
                    mensagem = ex.Message;
                else
                    mensagem = operacao.GetMensagemDeErro(ex, "Erro ao gravar o número de série do concentrador", GetType().Namespace, GetType().ToString(), "SetNumeroSerieConcentrador");

                throw new Exception(mensagem);
            }
        }

        /// <summary>
        /// The ID is one byte, so a value outside 0 to 255 makes Convert.ToByte throw.
        /// </summary>
        public Enumeracoes.EStatusComando SetIDConcentrador(int idConcentrador)
        {
            try
            {
                string comando = "ID";
                SetInicioDoFrame(comando, 1);
                ByteArray[6] = Convert.ToByte(idConcentrador);
                SetFimDoFrame();

                return AguardeConfirmacaoDoConcentrador(comando);
            }
            catch (Exception ex)
            {
                string mensagem;
                if (ex.Message.Contains("Erro:"))
                    mensagem = ex.Message;
                else
                    mensagem = operacao.GetMensagemDeErro(ex, "Erro ao gravar o ID do concentrador", GetType().Namespace, GetType().ToString(), "SetIDConcentrador");

                throw new Exception(mensagem);
            }
        }

        /// <summary>
        /// Identity and versions of the controller; null when no valid reply arrives.
        /// </summary>
        public Classes.Concentrador GetVersaoConcentrador()
        {
            try
            {
                string comando = "VC";
                SetInicioDoFrame(comando, 0);
                SetFimDoFrame();

                //Enviar comando
                if (ComunicacaoConcentrador(comando, 1, true, true))
                {
                    // 23 data bytes: ten characters of serial number (NUL padded), three bytes
                    // each of hardware, BIOS, application and protocol versions, and the ID.
                    if (VerifiqueSeRetornoEhValido(comando) && BytesRecebidos.Count >= 31)
                    {
                        return new Classes.Concentrador
                        {
                            NumeroSerie = CleanString(RetornoComunicacao.Substring(6, 10)),
                            VersaoHardware = LeiaVersaoDoConcentrador(16),
                            FirmwareBIOS = LeiaVersaoDoConcentrador(19),
                            FirmwareAplicativo = LeiaVersaoDoConcentrador(22),
                            Protocolo = LeiaVersaoDoConcentrador(25),
                            ID = BytesRecebidos[28]
                        };
                    }
                }
                return null;
            }
            catch (Exception ex)
            {
                string mensagem;
                if (ex.Message.Contains("Erro:"))
                    mensagem = ex.Message;
                else
                    mensagem = operacao.GetMensagemDeErro(ex, "Erro ao ler a versão do concentrador", GetType().Namespace, GetType().ToString(), "GetVersaoConcentrador");

                throw new Exception(mensagem);
            }
        }

        /// <summary>
        /// dataEHora is "yyMMddHHmmss" text and goes out as those twelve characters. The
        /// controller answers a parameter error for any other length or an invalid date.
        /// </summary>
        public Enumeracoes.EStatusComando SetRelogioConcentrador(string dataEHora)
        {
            try
            {
                string comando = "RS";
                SetInicioDoFrame(comando, dataEHora.Length);
                for (int i = 0; i < dataEHora.Length; i++)
                {
                    ByteArray[6 + i] = Convert.ToByte(dataEHora[i]);
                }
                SetFimDoFrame();

                return AguardeConfirmacaoDoConcentrador(comando);
            }
            catch (Exception ex)
            {
                string mensagem;
                if (ex.Message.Contains("Erro:"))
                    mensagem = ex.Message;
                else
                    mensagem = operacao.GetMensagemDeErro(ex, "Erro ao acertar o relógio do concentrador", GetType().Namespace, GetType().ToString(), "SetRelogioConcentrador");

                throw new Exception(mensagem);
            }
        }

        /// <summary>
        /// The controller's clock; DateTime.MinValue when no valid reply arrives.
        /// </summary>
        public DateTime GetRelogioConcentrador()
        {
            try
            {
                string comando = "RL";
                SetInicioDoFrame(comando, 0);
                SetFimDoFrame();

                //Enviar comando
                if (ComunicacaoConcentrador(comando, 1, true, true))
                {
                    // Six BCD bytes, year first and counted from 2000, as in GetStatusFast.
                    if (VerifiqueSeRetornoEhValido(comando) && BytesRecebidos.Count >= 14)
                    {
                        int ano = 2000 + operacao.BCDToInt(BytesRecebidos[6]);
                        int mes = operacao.BCDToInt(BytesRecebidos[7]);
                        int dia = operacao.BCDToInt(BytesRecebidos[8]);
                        int hora = operacao.BCDToInt(BytesRecebidos[9]);
                        int minuto = operacao.BCDToInt(BytesRecebidos[10]);
                        int segundo = operacao.BCDToInt(BytesRecebidos[11]);

                        return GetDataEHora(ano, mes, dia, hora, minuto, segundo);
                    }
                }
                return DateTime.MinValue;
            }
            catch (Exception ex)
            {
                string mensagem;
                if (ex.Message.Contains("Erro:"))
                    mensagem = ex.Message;
                else
                    mensagem = operacao.GetMensagemDeErro(ex, "Erro ao ler o relógio do concentrador", GetType().Namespace, GetType().ToString(), "GetRelogioConcentrador");

                throw new Exception(mensagem);
            }
        }

        /// <summary>
        /// Legacy clock call: dados is "AUTO" or "ddHHmm", as SetClock takes it. On success dados
        /// comes back as the controller's clock in "yyMMddHHmmss" text.
        /// </summary>
        public bool CobSetClock(ref string dados)
        {
            if (!SetClock(dados)) return false;

            DateTime relogio = GetRelogioConcentrador();
            if (relogio != DateTime.MinValue)
                dados = relogio.ToString("yyMMddHHmmss");

            return true;
        }

        #endregion

        #region Leitor de Cartões

        /// <summary>
        /// Puts the reader at slot/canal (0 to 3 each) into configuration mode.
        /// </summary>
        public Enumeracoes.EStatusComando StartConfiguracaoDeLeitorDeCartoes(int slot, int canal)
        {
            try
            {
                string comando = "CL";
                SetInicioDoFrame(comando, 2);
                ByteArray[6] = Convert.ToByte(slot);
                ByteArray[7] = Convert.ToByte(canal);
                SetFimDoFrame();

                return AguardeConfirmacaoDoConcentrador(comando);
            }
            catch (Exception ex)
            {
                string mensagem;
                if (ex.Message.Contains("Erro:"))
                    mensagem = ex.Message;
                else
                    mensagem = operacao.GetMensagemDeErro(ex, "Erro ao iniciar a configuração do leitor de cartões", GetType().Namespace, GetType().ToString(), "StartConfiguracaoDeLeitorDeCartoes");

                throw new Exception(mensagem);
            }
        }

        /// <summary>
        /// Ends the reader configuration mode. The controller answers a processing error when the
        /// mode was not started.
        /// </summary>
        public Enumeracoes.EStatusComando EndConfiguracaoDeLeitorDeCartoes()
        {
            try
            {
                string comando = "FL";
                SetInicioDoFrame(comando, 0);
                SetFimDoFrame();

                return AguardeConfirmacaoDoConcentrador(comando);
            }
            catch (Exception ex)
            {
                string mensagem;
                if (ex.Message.Contains("Erro:"))
                    mensagem = ex.Message;
                else
                    mensagem = operacao.GetMensagemDeErro(ex, "Erro ao encerrar a configuração do leitor de cartões", GetType().Namespace, GetType().ToString(), "EndConfiguracaoDeLeitorDeCartoes");

                throw new Exception(mensagem);
            }
        }

        #endregion

        #region Wi-TAG

        public Enumeracoes.EStatusComando StartCadastroWiTag()
        {
            return SetCadastroWiTag('I', "StartCadastroWiTag");
        }

        public Enumeracoes.EStatusComando StopCadastroWiTag()
        {
            return SetCadastroWiTag('F', "StopCadastroWiTag");
        }

        public Enumeracoes.EStatusComando CleanCadastroWiTag()
        {
            return SetCadastroWiTag('L', "CleanCadastroWiTag");
        }

        #endregion
    }
}
