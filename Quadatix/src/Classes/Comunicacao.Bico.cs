using System;
using Quadatix.Enumeracoes;
using Quadatix.Estruturas_de_Dados;

namespace Quadatix.Classes
{
    public partial class Comunicacao : Interfaces.IComunicacaoQuadatix, Interfaces.IComunicacao
    {
        #region Configuração do Bico

        /// <summary>
        /// Size of the template field in the configuration frames. Shorter names are padded with
        /// NUL and longer ones are cut.
        /// </summary>
        private const int TamanhoTemplateBico = 20;

        public EStatusComando SetConfiguracaoBico(Bico bico)
        {
            try
            {
                return EnvieConfiguracaoBico("CB", bico, false);
            }
            catch (Exception ex)
            {
                string mensagem;
                if (ex.Message.Contains("Erro:"))
                    mensagem = ex.Message;
                else
                    mensagem = operacao.GetMensagemDeErro(ex, "Erro ao configurar o bico", GetType().Namespace, GetType().ToString(), "SetConfiguracaoBico");

                throw new Exception(mensagem);
            }
        }

        public EStatusComando SetConfiguracaoBicoComLeitor(Bico bico)
        {
            try
            {
                return EnvieConfiguracaoBico("CK", bico, true);
            }
            catch (Exception ex)
            {
                string mensagem;
                if (ex.Message.Contains("Erro:"))
                    mensagem = ex.Message;
                else
                    mensagem = operacao.GetMensagemDeErro(ex, "Erro ao configurar o bico com leitor", GetType().Namespace, GetType().ToString(), "SetConfiguracaoBicoComLeitor");

                throw new Exception(mensagem);
            }
        }

        /// <summary>
        /// Returns null when the nozzle has no configuration (the one-byte 'p' reply) or no valid
        /// reply arrives.
        /// </summary>
        public Bico GetConfiguracaoBico(int numeroBico)
        {
            try
            {
                return LeiaConfiguracaoBico("LB", numeroBico, false);
            }
            catch (Exception ex)
            {
                string mensagem;
                if (ex.Message.Contains("Erro:"))
                    mensagem = ex.Message;
                else
                    mensagem = operacao.GetMensagemDeErro(ex, "Erro ao ler a configuração do bico", GetType().Namespace, GetType().ToString(), "GetConfiguracaoBico");

                throw new Exception(mensagem);
            }
        }

        public Bico GetConfiguracaoBicoComLeitor(int numeroBico)
        {
            try
            {
                return LeiaConfiguracaoBico("LK", numeroBico, true);
            }
            catch (Exception ex)
            {
                string mensagem;
                if (ex.Message.Contains("Erro:"))
                    mensagem = ex.Message;
                else
                    mensagem = operacao.GetMensagemDeErro(ex, "Erro ao ler a configuração do bico com leitor", GetType().Namespace, GetType().ToString(), "GetConfiguracaoBicoComLeitor");

                throw new Exception(mensagem);
            }
        }

        /// <summary>
        /// Erases the configuration of every nozzle. True only when the controller acknowledges
        /// with success.
        /// </summary>
        public bool ApagarConfiguracao()
        {
            try
            {
                string comando = "AC";
                SetInicioDoFrame(comando, 0);
                SetFimDoFrame();

                return AguardeConfirmacaoDoConcentrador(comando) == EStatusComando.ComandoProcessadoComSucesso;
            }
            catch (Exception ex)
            {
                string mensagem;
                if (ex.Message.Contains("Erro:"))
                    mensagem = ex.Message;
                else
                    mensagem = operacao.GetMensagemDeErro(ex, "Erro ao apagar a configuração dos bicos", GetType().Namespace, GetType().ToString(), "ApagarConfiguracao");

                throw new Exception(mensagem);
            }
        }

        #endregion

        #region Status do Bico

        /// <summary>
        /// Status, pump values and the card at the reader of one nozzle. A nozzle that does not
        /// exist or has no configuration still returns a Bico, with status Inexistente or
        /// SemConfiguracao. Cartao is never null on a returned Bico; its Codigo is empty when no
        /// card is at the reader. Returns null when no valid reply arrives.
        /// </summary>
        public Bico GetStatusBico(int numeroBico)
        {
            try
            {
                string comando = "SB";
                SetInicioDoFrame(comando, 1);
                ByteArray[6] = Convert.ToByte(numeroBico);
                SetFimDoFrame();

                // One send, no retry: the legacy status and view calls poll a hundred nozzles in
                // a row.
                if (ComunicacaoConcentrador(comando, 1, true, true) && VerifiqueSeRetornoEhValido(comando))
                {
                    Bico bico = new Bico { Numero = numeroBico, Cartao = new Cartao() };

                    switch (BytesRecebidos[5])
                    {
                        case 1:
                            // Only a status letter: 'p' the nozzle does not exist, 'f' it has no
                            // configuration.
                            bico.SetStatus(RetornoComunicacao[6]);
                            return bico;
                        case 21:
                            // A status of another nozzle is not this one's.
                            if (BytesRecebidos[6] != numeroBico) return null;

                            bico.SetStatus(RetornoComunicacao[7]);
                            bico.SetLeitorStatus(RetornoComunicacao[8]);
                            // Money with two decimals, litres with VirgulaLitro and the unit
                            // price with the VirgulaPU of byte 21, each as eight BCD digits.
                            // For example 00 00 12 34 is 12,34.
                            bico.VirgulaPU = BytesRecebidos[21];
                            bico.ValorNaBomba = GetNumeroBCD(9, 4) / 100.0;
                            bico.LitrosNaBomba = GetNumeroBCD(13, 4) / Math.Pow(10, bico.VirgulaLitro);
                            bico.ValorPorLitro = GetNumeroBCD(17, 4) / Math.Pow(10, bico.VirgulaPU);

                            // Bytes 22 to 25 are the card code as hex pairs and byte 26 its
                            // type. All zero means no card at the reader.
                            string codigo = GetCodigoDoCartao(RetornoComunicacao.Substring(22, 4));
                            if (!codigo.Equals("00000000"))
                                bico.Cartao = new Cartao((ETipoCartao)BytesRecebidos[26], codigo);

                            return bico;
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
                    mensagem = operacao.GetMensagemDeErro(ex, "Erro ao buscar o status do bico", GetType().Namespace, GetType().ToString(), "GetStatusBico");

                throw new Exception(mensagem);
            }
        }

        #endregion

        #region Métodos MFX

        /// <summary>
        /// Fills stfull with the view of the busy nozzles, as STVisualizacao returns it.
        /// </summary>
        public void CobLeVis(ref visualizacao dados)
        {
            dados.stfull = GetVisualizacao();
        }

        /// <summary>
        /// 'S' returns the status letters of all nozzles, 'V' the view of the busy nozzles; any
        /// other option returns an empty string.
        /// </summary>
        public string LePart(char option)
        {
            switch (option)
            {
                case 'S':
                    return LeStatusTodosBicos();
                case 'V':
                    return GetVisualizacao();
                default:
                    return string.Empty;
            }
        }

        #endregion

        #region Métodos Privados do Bico

        /// <summary>
        /// Sends one nozzle's configuration: number, slot, channel, model, mode, price decimals,
        /// logical address, physical and logical positions and the template, then the reader's
        /// CPU id and port when comLeitor. Errors are not caught here.
        /// </summary>
        private EStatusComando EnvieConfiguracaoBico(string comando, Bico bico, bool comLeitor)
        {
            SetInicioDoFrame(comando, 9 + TamanhoTemplateBico + (comLeitor ? 2 : 0));
            ByteArray[6] = Convert.ToByte(bico.Numero);
            ByteArray[7] = Convert.ToByte(bico.Slot);
            ByteArray[8] = Convert.ToByte(bico.Canal);
            ByteArray[9] = Convert.ToByte(bico.Modelo);
            ByteArray[10] = Convert.ToByte(bico.Modo);
            ByteArray[11] = Convert.ToByte(bico.VirgulaPU);
            ByteArray[12] = Convert.ToByte(bico.EnderecoLogico);
            ByteArray[13] = Convert.ToByte(bico.PosicaoFisica);
            ByteArray[14] = Convert.ToByte(bico.PosicaoLogica);
            // Template from byte 15; the bytes past its end stay zero.
            GetBytesDoTexto(bico.Template, TamanhoTemplateBico).CopyTo(ByteArray, 15);

            if (comLeitor)
            {
                ByteArray[15 + TamanhoTemplateBico] = Convert.ToByte(bico.LeitorDeCartao.IDCPU);
                ByteArray[16 + TamanhoTemplateBico] = Convert.ToByte(bico.LeitorDeCartao.PortaCPU);
            }
            SetFimDoFrame();

            return AguardeConfirmacaoDoConcentrador(comando);
        }

        /// <summary>
        /// Reads one nozzle's configuration in the layout EnvieConfiguracaoBico sends. Any reply
        /// that is not a whole record of the requested nozzle, such as the one-byte 'p' for a
        /// nozzle without configuration, returns null. Errors are not caught here.
        /// </summary>
        private Bico LeiaConfiguracaoBico(string comando, int numeroBico, bool comLeitor)
        {
            if (EnvieConsulta(comando, new byte[] { Convert.ToByte(numeroBico) }, 9 + TamanhoTemplateBico + (comLeitor ? 2 : 0)))
            {
                if (BytesRecebidos[6] != numeroBico)
                    return null;

                Bico bico = new Bico
                {
                    Numero = BytesRecebidos[6],
                    Slot = BytesRecebidos[7],
                    Canal = BytesRecebidos[8],
                    Modelo = RetornoComunicacao[9],
                    Modo = RetornoComunicacao[10],
                    VirgulaPU = BytesRecebidos[11],
                    EnderecoLogico = BytesRecebidos[12],
                    PosicaoFisica = BytesRecebidos[13],
                    PosicaoLogica = BytesRecebidos[14],
                    // CleanString drops the NUL padding.
                    Template = CleanString(RetornoComunicacao.Substring(15, TamanhoTemplateBico))
                };

                if (comLeitor)
                {
                    bico.LeitorDeCartao.IDCPU = BytesRecebidos[15 + TamanhoTemplateBico];
                    bico.LeitorDeCartao.PortaCPU = BytesRecebidos[16 + TamanhoTemplateBico];
                }

                return bico;
            }

            return null;
        }

        #endregion
    }
}
