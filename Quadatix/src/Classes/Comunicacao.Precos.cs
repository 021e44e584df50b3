using System;
using System.Globalization;
using Quadatix.Enumeracoes;
using Quadatix.Estruturas_de_Dados;

namespace Quadatix.Classes
{
    /// <summary>
    /// Prices, locks, presets and totals (encerrantes) of the nozzles.
    /// </summary>
    public partial class Comunicacao : Interfaces.IComunicacaoQuadatix, Interfaces.IComunicacao
    {
        #region Métodos Privados

        /// <summary>
        /// Writes the digits into ByteArray as BCD pairs from index inicio, left-padded with
        /// zeros to fill quantidadeDeBytes bytes: "2599" in four bytes goes out as 00 00 25 99.
        /// A character that is not a digit makes int.Parse throw.
        /// </summary>
        private void SetDigitosBCD(string digitos, int inicio, int quantidadeDeBytes)
        {
            digitos = (digitos ?? string.Empty).PadLeft(quantidadeDeBytes * 2, '0');
            for (int i = 0; i < quantidadeDeBytes; i++)
            {
                ByteArray[inicio + i] = operacao.IntToBCD(int.Parse(digitos.Substring(i * 2, 2)));
            }
        }

        /// <summary>
        /// Asks for one nozzle's record with a get command whose only data byte is the nozzle
        /// number. Returns true when a record of tamanho data bytes for that nozzle arrived; a
        /// one-byte 'p' or 'e' reply throws, as in GetPrecoDoBicoNivel.
        /// </summary>
        private bool LeiaRegistroDoBico(string comando, int numeroBico, int tamanho)
        {
            if (EnvieConsulta(comando, new byte[] { Convert.ToByte(numeroBico) }, tamanho))
                return BytesRecebidos[6] == numeroBico;

            if (BytesRecebidos.Count == 9 && RetornoComunicacao[6].Equals('p')) throw new Exception("Bico inexistente.");
            if (BytesRecebidos.Count == 9 && RetornoComunicacao[6].Equals('e')) throw new Exception("Erro na leitura.");
            return false;
        }

        /// <summary>
        /// The Error of the legacy calls for a command status, as AutorizaAbast maps it.
        /// </summary>
        private Error GetErroLegado(EStatusComando status)
        {
            switch (status)
            {
                case EStatusComando.ComandoProcessadoComSucesso:
                    return Error.None;
                case EStatusComando.ErroDeParametro:
                    return Error.ErroString;
                default:
                    return Error.ErroResposta;
            }
        }

        /// <summary>
        /// The Cob forms carry the nozzle in the first two characters and the digits after them,
        /// as SetPreset and VBSetPPL do: "032599" is nozzle 3 with 2599. Error.None when both
        /// are numbers.
        /// </summary>
        private Error ValideDadosCob(string dados)
        {
            if (dados == null || dados.Length < 2 || !validar.ValidaNumero(dados.Substring(0, 2)))
                return Error.ErroCodBico;
            if (!validar.ValidaNumero(dados.Substring(2)))
                return Error.ErroString;
            return Error.None;
        }

        #endregion

        #region Encerrantes

        /// <summary>
        /// Totals of a nozzle ("EB", data: the nozzle). The reply carries the nozzle, six BCD
        /// bytes of litres with three decimals and six BCD bytes of money with two decimals. They
        /// are kept as text with a comma, as the legacy calls hand them on: 1020000 ml gives
        /// "1020,000" and 255198 centavos "2551,98". Null when no record arrives.
        /// </summary>
        public Bico GetEncerrantesBico(int numeroBico)
        {
            try
            {
                if (!LeiaRegistroDoBico("EB", numeroBico, 13)) return null;

                long litros = GetNumeroBCD(7, 6);
                long valor = GetNumeroBCD(13, 6);
                return new Bico
                {
                    Numero = numeroBico,
                    EncerranteLitro = GetTextoDecimal(litros, 3),
                    EncerranteValor = GetTextoDecimal(valor, 2)
                };
            }
            catch (Exception ex)
            {
                string mensagem;
                if (ex.Message.Contains("Erro:"))
                    mensagem = ex.Message;
                else
                    mensagem = operacao.GetMensagemDeErro(ex, "Erro ao ler os encerrantes do bico", GetType().Namespace, GetType().ToString(), "GetEncerrantesBico");

                throw new Exception(mensagem);
            }
        }

        /// <summary>
        /// "L" gives the litre total and "$" the money total. A nozzle that is not a number gives
        /// an empty result and any other mode the nozzle with 0, as LeStructEncerrante leaves
        /// them.
        /// </summary>
        public Encerrante ConsultaEncerrante(char modo, string bico)
        {
            stEncerrante encerrante = LeStructEncerrante(modo.ToString(), bico);
            return new Encerrante
            {
                Bico = encerrante.Bico,
                Valor = string.IsNullOrEmpty(encerrante.Encerrante) ? 0 : double.Parse(encerrante.Encerrante.Replace(',', '.'), CultureInfo.InvariantCulture)
            };
        }

        /// <summary>
        /// dados.Bico and dados.tipo ("$" or "L") go in, and dados.valor receives the total, or
        /// "FALHA".
        /// </summary>
        public void CobLeEnc(ref Enc dados)
        {
            dados.valor = LeSTEncerrante(dados.tipo, dados.Bico);
        }

        #endregion

        #region Preços

        /// <summary>
        /// Plain price of a nozzle ("PB", data: the nozzle). The reply carries the nozzle, the
        /// price in four BCD bytes and its number of decimals, as T2 does without the level: 00
        /// 00 25 99 with 3 decimals is 2.599. Null when no record arrives.
        /// </summary>
        public Bico GetPrecoDoBico(int numeroBico)
        {
            try
            {
                if (!LeiaRegistroDoBico("PB", numeroBico, 6)) return null;

                var bico = new Bico
                {
                    Numero = numeroBico,
                    VirgulaPU = BytesRecebidos[11]
                };
                bico.ValorPorLitro = GetNumeroBCD(7, 4) / Math.Pow(10, bico.VirgulaPU);
                return bico;
            }
            catch (Exception ex)
            {
                string mensagem;
                if (ex.Message.Contains("Erro:"))
                    mensagem = ex.Message;
                else
                    mensagem = operacao.GetMensagemDeErro(ex, "Erro ao ler o valor cobrado no bico", GetType().Namespace, GetType().ToString(), "GetPrecoDoBico");

                throw new Exception(mensagem);
            }
        }

        /// <summary>
        /// Plain price of a nozzle ("PS", data: the nozzle and the price in four BCD bytes). The
        /// digits are read with the decimals the controller keeps for the nozzle, so "2599" is
        /// 2.599 at three decimals.
        /// </summary>
        public EStatusComando SetPrecoBico(int numeroBico, string valorBico)
        {
            try
            {
                string comando = "PS";
                SetInicioDoFrame(comando, 5);
                ByteArray[6] = Convert.ToByte(numeroBico);
                SetDigitosBCD(valorBico, 7, 4);
                SetFimDoFrame();

                return AguardeConfirmacaoDoConcentrador(comando);
            }
            catch (Exception ex)
            {
                string mensagem;
                if (ex.Message.Contains("Erro:"))
                    mensagem = ex.Message;
                else
                    mensagem = operacao.GetMensagemDeErro(ex, "Erro ao setar o valor cobrado no bico", GetType().Namespace, GetType().ToString(), "SetPrecoBico");

                throw new Exception(mensagem);
            }
        }

        /// <summary>
        /// The price goes out with the given number of decimals: 4.599 with 3 sends "4599".
        /// </summary>
        public Error AlteraPreco(string bico, double preco, byte decimais)
        {
            if (!validar.ValidaNumero(bico))
                return Error.ErroCodBico;

            return GetErroLegado(SetPrecoBico(int.Parse(bico), ((long)Math.Round(preco * Math.Pow(10, decimais))).ToString()));
        }

        /// <summary>
        /// dados is the nozzle and the price digits: "032599".
        /// </summary>
        public Error CobAlteraPreco(string dados)
        {
            Error erro = ValideDadosCob(dados);
            if (erro != Error.None)
                return erro;

            return GetErroLegado(SetPrecoBico(int.Parse(dados.Substring(0, 2)), dados.Substring(2)));
        }

        /// <summary>
        /// A nozzle that is not a number, or a price that does not arrive, reads 0.
        /// </summary>
        public double LePPL(string bico)
        {
            if (!validar.ValidaNumero(bico))
                return 0;

            Bico preco = GetPrecoDoBico(int.Parse(bico));
            return preco == null ? 0 : preco.ValorPorLitro;
        }

        /// <summary>
        /// dados brings the nozzle in its first two characters and leaves with the nozzle and at
        /// least four price digits, the layout CobAlteraPreco takes: 2.599 on "03" gives "032599".
        /// </summary>
        public Error CobLePPL(ref string dados)
        {
            if (dados == null || dados.Length < 2 || !validar.ValidaNumero(dados.Substring(0, 2)))
                return Error.ErroCodBico;

            Bico preco = GetPrecoDoBico(int.Parse(dados.Substring(0, 2)));
            if (preco == null)
                return Error.ErroResposta;

            dados = dados.Substring(0, 2) + ((long)Math.Round(preco.ValorPorLitro * Math.Pow(10, preco.VirgulaPU))).ToString().PadLeft(4, '0');
            return Error.None;
        }

        #endregion

        #region Bloqueio e Liberação

        /// <summary>
        /// Unlocks a nozzle ("DB", data: the nozzle).
        /// </summary>
        public EStatusComando DesbloquearBico(int numeroBico)
        {
            try
            {
                string comando = "DB";
                SetInicioDoFrame(comando, 1);
                ByteArray[6] = Convert.ToByte(numeroBico);
                SetFimDoFrame();

                return AguardeConfirmacaoDoConcentrador(comando);
            }
            catch (Exception ex)
            {
                string mensagem;
                if (ex.Message.Contains("Erro:"))
                    mensagem = ex.Message;
                else
                    mensagem = operacao.GetMensagemDeErro(ex, "Erro ao desbloquear o bico", GetType().Namespace, GetType().ToString(), "DesbloquearBico");

                throw new Exception(mensagem);
            }
        }

        /// <summary>
        /// Locks a nozzle ("BB", data: the nozzle). A locked nozzle takes no preset.
        /// </summary>
        public EStatusComando BloquearBico(int numeroBico)
        {
            try
            {
                string comando = "BB";
                SetInicioDoFrame(comando, 1);
                ByteArray[6] = Convert.ToByte(numeroBico);
                SetFimDoFrame();

                return AguardeConfirmacaoDoConcentrador(comando);
            }
            catch (Exception ex)
            {
                string mensagem;
                if (ex.Message.Contains("Erro:"))
                    mensagem = ex.Message;
                else
                    mensagem = operacao.GetMensagemDeErro(ex, "Erro ao bloquear o bico", GetType().Namespace, GetType().ToString(), "BloquearBico");

                throw new Exception(mensagem);
            }
        }

        /// <summary>
        /// Answers a nozzle that asks for release ("LA", data: the nozzle, the action letter, the
        /// value limit in centavos and the litre limit in whole litres, four BCD bytes each). An
        /// empty limit is 0, no limit.
        /// </summary>
        public EStatusComando LiberacaoAbastece(int numeroBico, EAcaoBico Acao, string LimiteValor2D, string LimiteLitros)
        {
            try
            {
                string comando = "LA";
                SetInicioDoFrame(comando, 10);
                ByteArray[6] = Convert.ToByte(numeroBico);
                ByteArray[7] = Convert.ToByte((char)Acao);
                SetDigitosBCD(LimiteValor2D, 8, 4);
                SetDigitosBCD(LimiteLitros, 12, 4);
                SetFimDoFrame();

                return AguardeConfirmacaoDoConcentrador(comando);
            }
            catch (Exception ex)
            {
                string mensagem;
                if (ex.Message.Contains("Erro:"))
                    mensagem = ex.Message;
                else
                    mensagem = operacao.GetMensagemDeErro(ex, "Erro ao liberar o abastecimento", GetType().Namespace, GetType().ToString(), "LiberacaoAbastece");

                throw new Exception(mensagem);
            }
        }

        /// <summary>
        /// Same as LiberacaoAbastece with an identification recorded in the fueling ("LI", data:
        /// the nozzle, the ID in two bytes high byte first, the card field it fills ('F'
        /// funcionário, 'C' cliente, 'V' veículo, 'M' motorista), the action letter as in
        /// EAcaoBico ('O', 'N' or 'S') and the two limits).
        /// </summary>
        public EStatusComando LiberaAbasteceID(int numeroBico, UInt16 ID, char Campo_ID, char Liberacao, string LimiteValor2D, string LimiteLitros)
        {
            try
            {
                string comando = "LI";
                SetInicioDoFrame(comando, 13);
                ByteArray[6] = Convert.ToByte(numeroBico);
                byte[] id = operacao.LongTo2BytesRepresentation(ID);
                ByteArray[7] = id[0];
                ByteArray[8] = id[1];
                ByteArray[9] = Convert.ToByte(Campo_ID);
                ByteArray[10] = Convert.ToByte(Liberacao);
                SetDigitosBCD(LimiteValor2D, 11, 4);
                SetDigitosBCD(LimiteLitros, 15, 4);
                SetFimDoFrame();

                return AguardeConfirmacaoDoConcentrador(comando);
            }
            catch (Exception ex)
            {
                string mensagem;
                if (ex.Message.Contains("Erro:"))
                    mensagem = ex.Message;
                else
                    mensagem = operacao.GetMensagemDeErro(ex, "Erro ao liberar o abastecimento com identificação", GetType().Namespace, GetType().ToString(), "LiberaAbasteceID");

                throw new Exception(mensagem);
            }
        }

        /// <summary>
        /// Releasing a nozzle is unlocking it, as AutorizaAbast does.
        /// </summary>
        public Error AutoLibera(string bico)
        {
            return AutorizaAbast(bico);
        }

        public Error BloqueiaBico(string bico)
        {
            if (!validar.ValidaNumero(bico))
                return Error.ErroCodBico;

            return GetErroLegado(BloquearBico(int.Parse(bico)));
        }

        #endregion

        #region Preset

        /// <summary>
        /// Presets a fueling by value ("PV", data: the nozzle and the value in centavos in four
        /// BCD bytes): "5000" is 50,00.
        /// </summary>
        public EStatusComando SetValorAbastecimento(int numeroBico, string valorAbastecimento)
        {
            try
            {
                string comando = "PV";
                SetInicioDoFrame(comando, 5);
                ByteArray[6] = Convert.ToByte(numeroBico);
                SetDigitosBCD(valorAbastecimento, 7, 4);
                SetFimDoFrame();

                return AguardeConfirmacaoDoConcentrador(comando);
            }
            catch (Exception ex)
            {
                string mensagem;
                if (ex.Message.Contains("Erro:"))
                    mensagem = ex.Message;
                else
                    mensagem = operacao.GetMensagemDeErro(ex, "Erro ao programar o valor do abastecimento", GetType().Namespace, GetType().ToString(), "SetValorAbastecimento");

                throw new Exception(mensagem);
            }
        }

        /// <summary>
        /// Presets a fueling by volume ("PL", data: the nozzle and whole litres in four BCD
        /// bytes): "20" is 20 litres.
        /// </summary>
        public EStatusComando SetLitrosAbastecimento(int numeroBico, string litrosAbastecimento)
        {
            try
            {
                string comando = "PL";
                SetInicioDoFrame(comando, 5);
                ByteArray[6] = Convert.ToByte(numeroBico);
                SetDigitosBCD(litrosAbastecimento, 7, 4);
                SetFimDoFrame();

                return AguardeConfirmacaoDoConcentrador(comando);
            }
            catch (Exception ex)
            {
                string mensagem;
                if (ex.Message.Contains("Erro:"))
                    mensagem = ex.Message;
                else
                    mensagem = operacao.GetMensagemDeErro(ex, "Erro ao programar os litros do abastecimento", GetType().Namespace, GetType().ToString(), "SetLitrosAbastecimento");

                throw new Exception(mensagem);
            }
        }

        /// <summary>
        /// dados is the nozzle and the value digits in centavos: "035000".
        /// </summary>
        public Error CobPreset(string dados)
        {
            Error erro = ValideDadosCob(dados);
            if (erro != Error.None)
                return erro;

            return GetErroLegado(SetValorAbastecimento(int.Parse(dados.Substring(0, 2)), dados.Substring(2)));
        }

        #endregion
    }
}
