/*
 * Builds command frames for the fuel concentrator, sends them through ComunicacaoConcentrador and
 * decodes the replies: reader versions, quick status, card-price mode, per-nozzle and per-level
 * prices, card registration, and the start and acknowledgement of card and log reads. The
 * hand-built requests share one layout in the shared ByteArray member: '<', 'C', the Concentrador
 * byte, two command letters, a count of payload bytes, the payload, a check byte from GetCheck,
 * and '>'. After a send, the reply is read from RetornoComunicacao and BytesRecebidos. A reply is
 * accepted when GetCheck over BytesRecebidos matches the byte before its last and the expected
 * letters are echoed, at positions 3 and 4 for direct replies or at 6 and 7 for "SC" replies,
 * which carry a status character at 8. Because the frame and the reply sit in shared members, each
 * build, send and parse sequence has to finish before the next one starts.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Quadatix.Classes
{
    public partial class Comunicacao : Interfaces.IComunicacaoQuadatix, Interfaces.IComunicacao
    {
        #region Métodos Privados
        /// <summary>
        /// Maps a status character from the concentrator to EStatusLeituraDoConcentrador. The match
        /// is case sensitive, so only 'L', 'f' and 'p' get their own values, and anything else,
        /// including 'F' or 'P', becomes FalhaNoProcessamento.
        /// </summary>
        private Enumeracoes.EStatusLeituraDoConcentrador GetStatusDaLeituraDoConcentrador(char status)
        {
            switch (status)
            {
                case 'L':
                    return Enumeracoes.EStatusLeituraDoConcentrador.SeguirComLeitura;
                case 'f':
                    return Enumeracoes.EStatusLeituraDoConcentrador.FimDoArquivo;
                case 'p':
                    return Enumeracoes.EStatusLeituraDoConcentrador.ErroDeParametro;
                default:
                    return Enumeracoes.EStatusLeituraDoConcentrador.FalhaNoProcessamento;
            }
        }

        /// <summary>
        /// Checks nozzle numbers 0 to 99 with GetStatusBico and appends an eight-character entry
        /// for each nozzle whose status is Ocupado: a two-digit nozzle number followed by six litre
        /// digits. Nozzles for which GetStatusBico returns null are skipped, and the result is an
        /// empty string when no nozzle is occupied.
        /// </summary>
        private string GetVisualizacao()
        {
            try
            {
                string visualizacao = string.Empty;

                for (int b = 0; b < 100; b++)
                {
                    Bico bico = GetStatusBico(b);
                    if (bico == null) continue;
                    if (bico.Status == Enumeracoes.EStatusBico.Ocupado)
                    {
                        // The litres are printed with the nozzle's litre decimals, then both
                        // separators are stripped so only digits remain, whatever the culture.
                        // For example, nozzle 7 with 3,2 L gives "3,200", then "3200", padded to
                        // "003200", and the entry "07003200". Longer values keep only their last
                        // six digits.
                        string litros = bico.LitrosNaBomba.ToString("F" + bico.VirgulaLitro).Replace(",", ".").Replace(".", "").PadLeft(6, '0');
                        // PadLeft leaves at least six characters, so inicio is zero or positive
                        // and Substring never starts before the string.
                        int inicio = litros.Length - 6;
                        // The "00" format keeps nozzle numbers 0 to 99 at two digits, matching the
                        // range checked above, so every entry stays eight characters long and the
                        // string can be split by position.
                        visualizacao += string.Format("{0}{1}", bico.Numero.ToString("00"), litros.Substring(inicio, 6));
                    }
                }

                return visualizacao;
            }
            catch (Exception ex)
            {
                // A message that already contains "Erro:" is passed on as it is; for any other
                // exception, operacao.GetMensagemDeErro builds the message from the description,
                // namespace, type and method name given here, and only that text goes into the new
                // exception.
                string mensagem;
                if (ex.Message.Contains("Erro:"))
                    mensagem = ex.Message;
                else
                    mensagem = operacao.GetMensagemDeErro(ex, "Erro ao buscar o status dos bicos", GetType().Namespace, GetType().ToString(), "GetVisualizacao");

                throw new Exception(mensagem);
            }
        }

        /// <summary>
        /// Sends the "LF" request with the card type and the payload byte 'I', and returns the
        /// character at position 6 of a valid reply. It returns null when the send fails, the check
        /// differs, or the reply does not echo "LF".
        /// </summary>
        private char? IniciarBuscaCartoes(Enumeracoes.ETipoCartao tipo)
        {
            try
            {
                // Ten bytes: six header bytes, the two payload bytes counted at position 5, the
                // check and the terminator.
                ByteArray = new byte[10];
                ByteArray[0] = Convert.ToByte('<'); //STX 1 60 3C
                ByteArray[1] = Convert.ToByte('C');
                ByteArray[2] = Convert.ToByte(Concentrador);
                ByteArray[3] = Convert.ToByte('L');
                ByteArray[4] = Convert.ToByte('F');
                ByteArray[5] = Convert.ToByte(2);  //Número de bytes restantes dessa ordem
                // Convert.ToByte on the enum throws OverflowException for values outside 0 to 255;
                // the catch below rewraps it.
                ByteArray[6] = Convert.ToByte(tipo);
                ByteArray[7] = Convert.ToByte('I');

                // The check is computed once the payload is in place, while position 8 of the new
                // array still holds zero.
                ByteArray[8] = GetCheck(ByteArray); //CHECK
                ByteArray[9] = Convert.ToByte('>'); //ETX 1 62 3E

                //Enviar comando
                if (ComunicacaoConcentrador("LF", 1, true, true))
                {
                    // The reply is validated by recomputing GetCheck over BytesRecebidos and
                    // comparing the result with the byte just before the last one.
                    char checkCalculadoDoRetorno = Convert.ToChar(GetCheck(BytesRecebidos));
                    char checkRetornadoDoConcentrador = Convert.ToChar(BytesRecebidos[BytesRecebidos.Count - 2]);
                    // A direct reply echoes the command letters at positions 3 and 4.
                    string comando = RetornoComunicacao.Substring(3, 2);
                    if (checkCalculadoDoRetorno == checkRetornadoDoConcentrador && comando.Equals("LF"))
                    {
                        // Position 6 is the first byte after the reply header and is returned
                        // without decoding.
                        return RetornoComunicacao[6];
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
                    mensagem = operacao.GetMensagemDeErro(ex, "Erro ao iniciar a busca dos cartões de um tipo", GetType().Namespace, GetType().ToString(), "IniciarBuscaCartoes");
                
                throw new Exception(mensagem);
            }
        }

        /// <summary>
        /// Sends the 's' acknowledgement for a card type until the "SC" reply reports
        /// ComandoProcessadoComSucesso or six sends have been made, and returns whether success was
        /// reached.
        /// </summary>
        private bool ConfirmarRecebimentoDeLoteDeCartoes(Enumeracoes.ETipoCartao tipo)
        {
            try
            {
                // Starting from ErroNoProcessamento means that an attempt with a missing or
                // invalid reply keeps the loop running.
                Enumeracoes.EStatusComando statusProcessamento = Enumeracoes.EStatusComando.ErroNoProcessamento;
                int contador = 0;
                do
                {
                    ByteArray = new byte[10];
                    ByteArray[0] = Convert.ToByte('<'); //STX 1 60 3C
                    ByteArray[1] = Convert.ToByte('C');
                    ByteArray[2] = Convert.ToByte(Concentrador);
                    ByteArray[3] = Convert.ToByte('L');
                    ByteArray[4] = Convert.ToByte('F');
                    ByteArray[5] = Convert.ToByte(2);  //Número de bytes restantes dessa ordem
                    ByteArray[6] = Convert.ToByte(tipo);
                    ByteArray[7] = Convert.ToByte('s');

                    ByteArray[8] = GetCheck(ByteArray); //CHECK
                    ByteArray[9] = Convert.ToByte('>'); //ETX 1 62 3E

                    // contador is counted before the send, so the condition contador <= 5 allows
                    // sends 1 to 6. After a sixth failed send contador is 6 and the loop ends.
                    contador ++;

                    //Enviar comando
                    if (ComunicacaoConcentrador("SC", 1, true, true))
                    {
                        char checkCalculadoDoRetorno = Convert.ToChar(GetCheck(BytesRecebidos));
                        char checkRetornadoDoConcentrador = Convert.ToChar(BytesRecebidos[BytesRecebidos.Count - 2]);
                        // The acknowledgement comes back as "SC", so the echoed "LF" is looked for
                        // at positions 6 and 7 and the status at 8, not at 3 and 4 as for the
                        // request that opened the read.
                        string comando = RetornoComunicacao.Substring(6, 2);
                        if (checkCalculadoDoRetorno == checkRetornadoDoConcentrador && comando.Equals("LF"))
                        {
                            // A valid reply overwrites the status from the previous pass, while an
                            // invalid one leaves that status in place for the loop test.
                            statusProcessamento = GetStatusProcessamento(RetornoComunicacao[8].ToString());
                        }
                    }
                } while (statusProcessamento != Enumeracoes.EStatusComando.ComandoProcessadoComSucesso && contador <= 5);

                return statusProcessamento == Enumeracoes.EStatusComando.ComandoProcessadoComSucesso;
            }
            catch (Exception ex)
            {
                string mensagem;
                if (ex.Message.Contains("Erro:"))
                    mensagem = ex.Message;
                else
                    mensagem = operacao.GetMensagemDeErro(ex, "Erro ao buscar os cartões de um tipo", GetType().Namespace, GetType().ToString(), "ConfirmarRecebimentodeLoteDeCartoes");

                throw new Exception(mensagem);
            }
        }

        /// <summary>
        /// Same exchange as IniciarBuscaCartoes but with the command "L4", so the reply has to echo
        /// "L4" instead of "LF".
        /// </summary>
        private char? IniciarBuscaCartoesComNome(Enumeracoes.ETipoCartao tipo)
        {
            try
            {
                ByteArray = new byte[10];
                ByteArray[0] = Convert.ToByte('<'); //STX 1 60 3C
                ByteArray[1] = Convert.ToByte('C');
                ByteArray[2] = Convert.ToByte(Concentrador);
                ByteArray[3] = Convert.ToByte('L');
                ByteArray[4] = Convert.ToByte('4');
                ByteArray[5] = Convert.ToByte(2);  //Número de bytes restantes dessa ordem
                ByteArray[6] = Convert.ToByte(tipo);
                ByteArray[7] = Convert.ToByte('I');

                ByteArray[8] = GetCheck(ByteArray); //CHECK
                ByteArray[9] = Convert.ToByte('>'); //ETX 1 62 3E

                //Enviar comando
                if (ComunicacaoConcentrador("L4", 1, true, true))
                {
                    char checkCalculadoDoRetorno = Convert.ToChar(GetCheck(BytesRecebidos));
                    char checkRetornadoDoConcentrador = Convert.ToChar(BytesRecebidos[BytesRecebidos.Count - 2]);
                    string comando = RetornoComunicacao.Substring(3, 2);
                    if (checkCalculadoDoRetorno == checkRetornadoDoConcentrador && comando.Equals("L4"))
                    {
                        return RetornoComunicacao[6];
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
                    mensagem = operacao.GetMensagemDeErro(ex, "Erro ao iniciar a busca dos cartões de um tipo", GetType().Namespace, GetType().ToString(), "IniciarBuscaCartoesComNome");

                throw new Exception(mensagem);
            }
        }

        /// <summary>
        /// Counterpart of ConfirmarRecebimentoDeLoteDeCartoes for "L4": the same 's' frame and
        /// six-send limit, with the "SC" reply required to echo "L4" at positions 6 and 7.
        /// </summary>
        private bool ConfirmarRecebimentoDeLoteDeCartoesComNome(Enumeracoes.ETipoCartao tipo)
        {
            try
            {
                Enumeracoes.EStatusComando statusProcessamento = Enumeracoes.EStatusComando.ErroNoProcessamento;
                int contador = 0;
                do
                {
                    ByteArray = new byte[10];
                    ByteArray[0] = Convert.ToByte('<'); //STX 1 60 3C
                    ByteArray[1] = Convert.ToByte('C');
                    ByteArray[2] = Convert.ToByte(Concentrador);
                    ByteArray[3] = Convert.ToByte('L');
                    ByteArray[4] = Convert.ToByte('4');
                    ByteArray[5] = Convert.ToByte(2);  //Número de bytes restantes dessa ordem
                    ByteArray[6] = Convert.ToByte(tipo);
                    ByteArray[7] = Convert.ToByte('s');

                    ByteArray[8] = GetCheck(ByteArray); //CHECK
                    ByteArray[9] = Convert.ToByte('>'); //ETX 1 62 3E

                    contador++;

                    //Enviar comando
                    if (ComunicacaoConcentrador("SC", 1, true, true))
                    {
                        char checkCalculadoDoRetorno = Convert.ToChar(GetCheck(BytesRecebidos));
                        char checkRetornadoDoConcentrador = Convert.ToChar(BytesRecebidos[BytesRecebidos.Count - 2]);
                        string comando = RetornoComunicacao.Substring(6, 2);
                        if (checkCalculadoDoRetorno == checkRetornadoDoConcentrador && comando.Equals("L4"))
                        {
                            statusProcessamento = GetStatusProcessamento(RetornoComunicacao[8].ToString());
                        }
                    }
                } while (statusProcessamento != Enumeracoes.EStatusComando.ComandoProcessadoComSucesso && contador <= 5);

                return statusProcessamento == Enumeracoes.EStatusComando.ComandoProcessadoComSucesso;
            }
            catch (Exception ex)
            {
                string mensagem;
                if (ex.Message.Contains("Erro:"))
                    mensagem = ex.Message;
                else
                    mensagem = operacao.GetMensagemDeErro(ex, "Erro ao buscar os cartões de um tipo", GetType().Namespace, GetType().ToString(), "ConfirmarRecebimentodeLoteDeCartoesComNome");

                throw new Exception(mensagem);
            }
        }

        /// <summary>
        /// Opens a log read with "LG" and the payload 'I'. It returns the status character at
        /// position 6 of a reply that passes VerifiqueSeRetornoEhValido, or ErroNoProcessamento
        /// otherwise. This method has no catch, so its exceptions reach the caller unwrapped.
        /// </summary>
        private Enumeracoes.EStatusComando InicieALeituraDoLog()
        {
            string comando = "LG";

            // The payload byte is written between SetInicioDoFrame and SetFimDoFrame, the same
            // header, payload, closing order the hand-built frames follow.
            SetInicioDoFrame(comando, 1);
            ByteArray[6] = Convert.ToByte('I');
            SetFimDoFrame();

            //Enviar comando
            if (ComunicacaoConcentrador(comando, 1, true, true))
            {
                if (VerifiqueSeRetornoEhValido(comando))
                {
                    return GetStatusProcessamento(RetornoComunicacao[6].ToString());
                }
            }

            return Enumeracoes.EStatusComando.ErroNoProcessamento;
        }

        /// <summary>
        /// Acknowledges the log with the payload 's' under the same six-send limit as the card
        /// acknowledgements. The status is read from position 8, two places later than in
        /// InicieALeituraDoLog, and the result is true only on ComandoProcessadoComSucesso.
        /// </summary>
        private bool ConfirmeRecebimentoDoLog()
        {
            Enumeracoes.EStatusComando statusProcessamento = Enumeracoes.EStatusComando.ErroNoProcessamento;
            int contador = 0;
            do
            {
                contador++;
                string comando = "LG";

                SetInicioDoFrame(comando, 1);
                ByteArray[6] = Convert.ToByte('s');
                SetFimDoFrame();
                //Enviar comando
                if (ComunicacaoConcentrador(comando, 1, true, true))
                {
                    if (VerifiqueSeRetornoEhValido(comando))
                    {
                        statusProcessamento = GetStatusProcessamento(RetornoComunicacao[8].ToString());
                    }
                }

            } while (statusProcessamento != Enumeracoes.EStatusComando.ComandoProcessadoComSucesso && contador <= 5);
            
            return statusProcessamento == Enumeracoes.EStatusComando.ComandoProcessadoComSucesso;
        }

        #endregion

        #region Métodos Públicos
        /// <summary>
        /// versão do aplicativo que trabalha no computador hospedeiro do sistema
        /// versão do protocolo de operação do computador hospedeiro com o concentrador ou computador central
        /// identificação do tipo de equipamento dos leitores instalados no concentrador
        /// </summary>
        public Dictionary<int, List<string>> GetVersaoLeitores()
        {
            // The dictionary is returned empty when no valid reply arrives within the tries or
            // bstop is set before the first one.
            Dictionary<int, List<string>> versoes = new Dictionary<int, List<string>>();

            try
            {
                // Eight bytes with a payload count of zero, so the check sits at position 6,
                // directly after the header.
                ByteArray = new byte[8];
                ByteArray[0] = Convert.ToByte('<'); //STX 1 60 3C
                ByteArray[1] = Convert.ToByte('C');
                ByteArray[2] = Convert.ToByte(Concentrador);
                ByteArray[3] = Convert.ToByte('V');
                ByteArray[4] = Convert.ToByte('L');
                ByteArray[5] = Convert.ToByte(0);  //Número de bytes restantes dessa ordem 
                ByteArray[6] = GetCheck(ByteArray); //CHECK
                ByteArray[7] = Convert.ToByte('>'); //ETX 1 62 3E

                // Up to three sends. The loop stops early when bstop is set or after the first
                // reply that passes every test below.
                for (int i = 1; i < 4; i++)
                {
                    // bstop is read only before a send, so setting it prevents further tries but
                    // does not interrupt one already in progress.
                    if (bstop) break;
                    //Enviar comando
                    if (ComunicacaoConcentrador("VL", 1, true, true))
                    {
                        char checkCalculadoDoRetorno = Convert.ToChar(GetCheck(BytesRecebidos));
                        char checkRetornadoDoConcentrador = Convert.ToChar(BytesRecebidos[BytesRecebidos.Count - 2]);
                        string comando = RetornoComunicacao.Substring(3, 2);
                        // The 104-byte minimum covers the highest position read below, because 16
                        // boards of six bytes starting at position 6 end at position 101.
                        if (checkCalculadoDoRetorno == checkRetornadoDoConcentrador && comando.Equals("VL") && BytesRecebidos.Count >= 104)
                        {
                            // x starts at 5 and every read pre-increments it, so board 1 uses
                            // positions 6 to 11, board 2 uses 12 to 17, and board 16 uses 96 to
                            // 101.
                            int x = 5;
                            for (int cn = 1; cn <= 16; cn++)
                            {
                                System.Diagnostics.Debug.WriteLine("cn:{0}", cn);
                                List<string> placa = new List<string>();
                                // Each character is turned into its code, printed in hex and
                                // parsed back from base 16, which gives the same number. The three
                                // numbers are joined with dots, so codes 1, 4 and 12 give
                                // "1.4.12".
                                string versaoDoLeitor = (Convert.ToInt32(string.Format("{0:X}", Convert.ToInt32(RetornoComunicacao[x += 1])), 16).ToString()) + "." + (Convert.ToInt32(string.Format("{0:X}", Convert.ToInt32(RetornoComunicacao[x += 1])), 16).ToString()) + "." + (Convert.ToInt32(string.Format("{0:X}", Convert.ToInt32(RetornoComunicacao[x += 1])), 16).ToString());
                                placa.Add(versaoDoLeitor);
                                // The next three positions give the equipment type in the same
                                // dotted form.
                                string tipoDeEquipamento = Convert.ToInt32(string.Format("{0:X}", Convert.ToInt32(RetornoComunicacao[x += 1])), 16).ToString() + "." + Convert.ToInt32(string.Format("{0:X}", Convert.ToInt32(RetornoComunicacao[x += 1])), 16).ToString() + "." + Convert.ToInt32(string.Format("{0:X}", Convert.ToInt32(RetornoComunicacao[x += 1])), 16).ToString() ;
                                placa.Add(tipoDeEquipamento);

                                // Keys run from 1 to 16, and each list holds the version first and
                                // the equipment type second.
                                versoes[cn] = placa;
                            }

                            break;
                        }
                    }
                }

                return versoes;
            }
            catch (Exception ex)
            {
                string mensagem;
                if (ex.Message.Contains("Erro:"))
                    mensagem = ex.Message;
                else
                    mensagem = operacao.GetMensagemDeErro(ex, "Erro ao ler identificação dos leitores", GetType().Namespace, GetType().ToString(), "GetVersaoLeitores");

                throw new Exception(mensagem);
            }
        }

        /// <summary>
        /// Status rápido sem ler a fila de abastecimentos
        /// </summary>
        public List<string> GetStatusFast()
        {
            // Stays empty when the reply is invalid. A valid reply adds five entries in order:
            // date and time, the bytes at positions 12 and 13 as decimal text, the 100 characters
            // starting at position 14, and the hex text of 100 counters.
            List<string> arquivo = new List<string>();

            try
            {
                DateTime data = DateTime.MinValue;
                ByteArray = new byte[8];
                ByteArray[0] = Convert.ToByte('<'); //STX 1 60 3C
                ByteArray[1] = Convert.ToByte('C');
                ByteArray[2] = Convert.ToByte(Concentrador);
                ByteArray[3] = Convert.ToByte('S');
                ByteArray[4] = Convert.ToByte('G');
                ByteArray[5] = Convert.ToByte(0);  //Número de bytes restantes dessa ordem
                ByteArray[6] = GetCheck(ByteArray); //CHECK
                ByteArray[7] = Convert.ToByte('>'); //ETX 1 62 3E

                //Enviar comando
                if (ComunicacaoConcentrador("SG", 1, true, true))
                {
                    char checkCalculadoDoRetorno = Convert.ToChar(GetCheck(BytesRecebidos));
                    char checkRetornadoDoConcentrador = Convert.ToChar(BytesRecebidos[BytesRecebidos.Count - 2]);
                    string comando = RetornoComunicacao.Substring(3, 2);
                    if (checkCalculadoDoRetorno == checkRetornadoDoConcentrador && comando.Equals("SG"))
                    {
                        // Positions 6 to 11 hold year, month, day, hour, minute and second, each
                        // passed through operacao.BCDToInt, and the year value is added to 2000.
                        int ano = 2000 + operacao.BCDToInt(Convert.ToByte(RetornoComunicacao[6]));
                        int mes = operacao.BCDToInt(Convert.ToByte(RetornoComunicacao[7]));
                        int dia = operacao.BCDToInt(Convert.ToByte(RetornoComunicacao[8]));
                        int hora = operacao.BCDToInt(Convert.ToByte(RetornoComunicacao[9]));
                        int minuto = operacao.BCDToInt(Convert.ToByte(RetornoComunicacao[10]));
                        int segundo = operacao.BCDToInt(Convert.ToByte(RetornoComunicacao[11]));

                        data = GetDataEHora(ano, mes, dia, hora, minuto, segundo);
                        arquivo.Add(string.Format("{0:dd/MM/yyyy HH:mm:ss}", data));

                        // quantidade de placas de leitura
                        string campo = Convert.ToByte(RetornoComunicacao[12]).ToString();
                        arquivo.Add(campo);

                        // Position 13 is written out as a plain decimal byte, like position 12.
                        campo = Convert.ToByte(RetornoComunicacao[13]).ToString();
                        arquivo.Add(campo);

                        // status de cada bico (S/N)
                        campo = RetornoComunicacao.Substring(14, 100);
                        arquivo.Add(campo);

                        // conta abastecimento de cada bico 
                        campo = "";
                        // The counters come from BytesRecebidos positions 114 to 213, so the reply
                        // needs at least 214 bytes or the index throws and the catch rewraps it.
                        // "{0:X}" adds no leading zero, so each counter gives one or two digits
                        // (10 gives "A", 31 gives "1F") and the field has no fixed length.
                        for (int a = 1; a <= 100; a++)
                        {
                            campo += string.Format("{0:X}", BytesRecebidos[113 + a]);
                        }

                        arquivo.Add(campo);
                    }
                }
                return arquivo;
            }
            catch (Exception ex)
            {
                string mensagem;
                if (ex.Message.Contains("Erro:"))
                    mensagem = ex.Message;
                else
                    mensagem = operacao.GetMensagemDeErro(ex, "Erro ao buscar o status do concentrador", GetType().Namespace, GetType().ToString(), "GetStatusFast");

                throw new Exception(mensagem);
            }
        }

        /// <summary>
        /// Sends "T0" with 1 or 0 for Ativar plus the Modo value, and returns the status from an
        /// "SC" reply that echoes "T0". A failed send or an invalid reply gives
        /// ErroNoProcessamento, and there is one attempt only.
        /// </summary>
        public Enumeracoes.EStatusComando SetModoPrecoPorCartao(bool Ativar, short Modo)
        {
            try
            {
                string comando = "T0";
                ByteArray = new byte[10];
                ByteArray[0] = Convert.ToByte('<'); //STX 1 60 3C
                ByteArray[1] = Convert.ToByte('C');
                ByteArray[2] = Convert.ToByte(Concentrador);
                ByteArray[3] = Convert.ToByte(comando[0]);
                ByteArray[4] = Convert.ToByte(comando[1]);
                ByteArray[5] = Convert.ToByte(2);  //Número de bytes restantes dessa ordem
                ByteArray[6] = Convert.ToByte(Ativar ? 1 : 0);
                // Convert.ToByte throws OverflowException for a Modo outside 0 to 255; the catch
                // rewraps it.
                ByteArray[7] = Convert.ToByte(Modo);
                ByteArray[8] = GetCheck(ByteArray); //CHECK
                ByteArray[9] = Convert.ToByte('>'); //ETX 1 62 3E

                //Enviar comando
                if (ComunicacaoConcentrador("SC", 2, true, true))
                {
                    char checkCalculadoDoRetorno = Convert.ToChar(GetCheck(BytesRecebidos));
                    char checkRetornadoDoConcentrador = Convert.ToChar(BytesRecebidos[BytesRecebidos.Count - 2]);
                    string comandoRetornado = RetornoComunicacao.Substring(6, 2);
                    if (checkCalculadoDoRetorno == checkRetornadoDoConcentrador && comandoRetornado.Equals(comando))
                    {
                        return GetStatusProcessamento(RetornoComunicacao[8].ToString());
                    }
                }
                return Enumeracoes.EStatusComando.ErroNoProcessamento;
            }
            catch (Exception ex)
            {
                string mensagem;
                if (ex.Message.Contains("Erro:"))
                    mensagem = ex.Message;
                else
                    mensagem = operacao.GetMensagemDeErro(ex, "Erro ao configurar Modo Troca Por Cartão", GetType().Namespace, GetType().ToString(), "SetModoPrecoPorCartao");

                throw new Exception(mensagem);
            }
        }

        /// <summary>
        /// Sends "T1" and returns the decimal values of reply bytes 6 and 7 written one after the
        /// other, so bytes 1 and 0 give "10". The result stays an empty string when the send fails
        /// or the reply is invalid.
        /// </summary>
        public string GetModoPrecoPorCartao()
        {
            string modo = "";
            try
            {
                string comando = "T1";
                ByteArray = new byte[8];
                ByteArray[0] = Convert.ToByte('<'); //STX 1 60 3C
                ByteArray[1] = Convert.ToByte('C');
                ByteArray[2] = Convert.ToByte(Concentrador);
                ByteArray[3] = Convert.ToByte(comando[0]);
                ByteArray[4] = Convert.ToByte(comando[1]);
                ByteArray[5] = Convert.ToByte(0);  //Número de bytes restantes dessa ordem
                ByteArray[6] = GetCheck(ByteArray); //CHECK
                ByteArray[7] = Convert.ToByte('>'); //ETX 1 62 3E

                //Enviar comando
                if (ComunicacaoConcentrador(comando, 1, true, true))
                {
                    char checkCalculadoDoRetorno = Convert.ToChar(GetCheck(BytesRecebidos));
                    char checkRetornadoDoConcentrador = Convert.ToChar(BytesRecebidos[BytesRecebidos.Count - 2]);
                    string comandoRetornado = RetornoComunicacao.Substring(3, 2);
                    if (checkCalculadoDoRetorno == checkRetornadoDoConcentrador && comandoRetornado.Equals(comando))
                        modo = Convert.ToInt16(BytesRecebidos[6]).ToString() + Convert.ToInt16(BytesRecebidos[7]).ToString();
                }
            }
            catch (Exception ex)
            {
                string mensagem;
                if (ex.Message.Contains("Erro:"))
                    mensagem = ex.Message;
                else
                    mensagem = operacao.GetMensagemDeErro(ex, "Erro ao ler Modo de Preço de Cartão", GetType().Namespace, GetType().ToString(), "GetModoPrecoPorCartao");

                throw new Exception(mensagem);
            }

            return modo;
        }

        /// <summary>
        /// Sets the price of a nozzle at a level with "T3" and returns the status from an "SC"
        /// reply that echoes "T3", trying up to three sends. It returns ErroNoProcessamento when no
        /// try succeeds or bstop stops the loop.
        /// </summary>
        public Enumeracoes.EStatusComando SetPrecoBicoNivel(int numeroBico, int Nivel, string valorBico)
        {
            try
            {
                string comando = "T3";
                ByteArray = new byte[14];
                ByteArray[0] = Convert.ToByte('<'); //STX 1 60 3C
                ByteArray[1] = Convert.ToByte('C');
                ByteArray[2] = Convert.ToByte(Concentrador);
                ByteArray[3] = Convert.ToByte(comando[0]);
                ByteArray[4] = Convert.ToByte(comando[1]);
                // Six payload bytes: the nozzle number, four price bytes and the level.
                ByteArray[5] = Convert.ToByte(6);  //Número de bytes restantes dessa ordem
                ByteArray[6] = Convert.ToByte(numeroBico);
                // The price text is left-padded to eight digits and cut into four pairs, each
                // passed through operacao.IntToBCD, so "4599" becomes "00004599" and the pairs 00,
                // 00, 45 and 99. PadLeft never shortens text, so characters past the eighth are
                // ignored, and a pair that int.Parse cannot read throws FormatException.
                valorBico = valorBico.PadLeft(8, '0');
                ByteArray[7] = Convert.ToByte(operacao.IntToBCD(int.Parse(valorBico.Substring(0, 2))));
                ByteArray[8] = Convert.ToByte(operacao.IntToBCD(int.Parse(valorBico.Substring(2, 2))));
                ByteArray[9] = Convert.ToByte(operacao.IntToBCD(int.Parse(valorBico.Substring(4, 2))));
                ByteArray[10] = Convert.ToByte(operacao.IntToBCD(int.Parse(valorBico.Substring(6, 2))));
                ByteArray[11] = Convert.ToByte(Nivel);
                ByteArray[12] = GetCheck(ByteArray); //CHECK
                ByteArray[13] = Convert.ToByte('>'); //ETX 1 62 3E

                for(int i = 1; i <= 3; i++)
                {
                    if (bstop) break;
                    //Enviar comando
                    if (ComunicacaoConcentrador("SC", 7, true, true))
                    {
                        char checkCalculadoDoRetorno = Convert.ToChar(GetCheck(BytesRecebidos));
                        char checkRetornadoDoConcentrador = Convert.ToChar(BytesRecebidos[BytesRecebidos.Count - 2]);
                        string comandoRetornado = RetornoComunicacao.Substring(6, 2);
                        if (checkCalculadoDoRetorno == checkRetornadoDoConcentrador && comandoRetornado.Equals(comando))
                        {
                            return GetStatusProcessamento(RetornoComunicacao[8].ToString());
                        }
                    }
                }
                return Enumeracoes.EStatusComando.ErroNoProcessamento;
            }
            catch (Exception ex)
            {
                string mensagem;
                if (ex.Message.Contains("Erro:"))
                    mensagem = ex.Message;
                else
                    mensagem = operacao.GetMensagemDeErro(ex, "Erro ao setar o valor cobrado no bico/nível", GetType().Namespace, GetType().ToString(), "SetPrecoBicoNivel");

                throw new Exception(mensagem);
            }
        }

        /// <summary>
        /// Reads the price of a nozzle at a level with "T2" in up to three sends, and returns a
        /// Bico with Numero, VirgulaPU and ValorPorLitro set. It returns null when no send brings a
        /// matching answer or bstop is set, and error answers end the method at once by throwing.
        /// </summary>
        public Bico GetPrecoDoBicoNivel(int numeroBico, int Nivel)
        {
            try
            {
                string comando = "T2";
                ByteArray = new byte[10];
                ByteArray[0] = Convert.ToByte('<'); //STX 1 60 3C
                ByteArray[1] = Convert.ToByte('C');
                ByteArray[2] = Convert.ToByte(Concentrador);
                ByteArray[3] = Convert.ToByte(comando[0]);
                ByteArray[4] = Convert.ToByte(comando[1]);
                ByteArray[5] = Convert.ToByte(2);  //Número de bytes restantes dessa ordem
                ByteArray[6] = Convert.ToByte(numeroBico);
                ByteArray[7] = Convert.ToByte(Nivel);
                ByteArray[8] = GetCheck(ByteArray); //CHECK
                ByteArray[9] = Convert.ToByte('>'); //ETX 1 62 3E

                for(int i = 1; i <= 3; i++)
                {
                    if (bstop) break;
                    //Enviar comando
                    if (ComunicacaoConcentrador(comando, 2, true, true))
                    {
                        char checkCalculadoDoRetorno = Convert.ToChar(GetCheck(BytesRecebidos));
                        char checkRetornadoDoConcentrador = Convert.ToChar(BytesRecebidos[BytesRecebidos.Count - 2]);
                        string comandoRetornado = RetornoComunicacao.Substring(3, 2);

                        if (checkCalculadoDoRetorno == checkRetornadoDoConcentrador && comandoRetornado.Equals(comando))
                        {
                            // Position 5 is the payload length, taken as the character's code
                            // through a hex round trip that returns the same number. A length of 1
                            // means a one-byte answer code, and 7 means a full price record.
                            switch (Convert.ToInt32(string.Format("{0:X}", Convert.ToInt32(RetornoComunicacao[5])), 16))
                            {
                                case 1:
                                    // 'p' and 'e' end the method with an exception, and any other
                                    // one-byte answer falls through to the next try.
                                    if (RetornoComunicacao[6].Equals('p')) throw new Exception("Bico inexistente.");
                                    else if (RetornoComunicacao[6].Equals('e')) throw new Exception("Erro na leitura.");
                                    break;
                                case 7:
                                    // Position 6 holds the nozzle number. An answer for a
                                    // different nozzle is ignored, and the loop sends again.
                                    var bico = new Bico
                                    {
                                        Numero = Convert.ToInt32(string.Format("{0:X}", Convert.ToInt32(RetornoComunicacao[6])), 16),
                                    };

                                    if (bico.Numero == numeroBico)
                                    {
                                        // Positions 7 to 10 go through operacao.BCDToInt, and each
                                        // result is printed as two digits to give an eight-digit
                                        // string.
                                        string valor = string.Format("{0:00}{1:00}{2:00}{3:00}", operacao.BCDToInt(Convert.ToByte(RetornoComunicacao[7])), operacao.BCDToInt(Convert.ToByte(RetornoComunicacao[8])), operacao.BCDToInt(Convert.ToByte(RetornoComunicacao[9])), operacao.BCDToInt(Convert.ToByte(RetornoComunicacao[10])));
                                        bico.VirgulaPU = Convert.ToInt32(RetornoComunicacao[11]);
                                        // VirgulaPU, from position 11, is the number of trailing
                                        // decimal digits, so "00004599" with 3 becomes
                                        // "00004,599". A value above 8 makes Substring throw
                                        // ArgumentOutOfRangeException.
                                        valor = string.Format("{0},{1}", valor.Substring(0, valor.Length - bico.VirgulaPU), valor.Substring(valor.Length - bico.VirgulaPU));
                                        // double.Parse follows the current culture, so the comma
                                        // is read as the decimal separator only where that culture
                                        // uses one.
                                        bico.ValorPorLitro = double.Parse(valor);

                                        // Position 12 echoes the level. A different level is
                                        // reported as a read error and is not retried.
                                        if (Convert.ToInt32(Convert.ToByte(RetornoComunicacao[12])) == Nivel)
                                            return bico;
                                        else
                                            throw new Exception("Erro na leitura.");
                                    }

                                    break;
                                default:
                                    // Any other length ends the method with an exception whose
                                    // message is the whole reply followed by the length character.
                                    throw new Exception(RetornoComunicacao + RetornoComunicacao[5].ToString());
                            }
                        }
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
                    mensagem = operacao.GetMensagemDeErro(ex, "Erro ao ler o valor cobrado no bico/nível", GetType().Namespace, GetType().ToString(), "GetPrecoDoBicoNivel");

                throw new Exception(mensagem);
            }
        }

        /// <summary>
        /// informações de cadastro do cartão cujo endereço na memória do concentrador foi informado
        /// </summary>
        public Classes.Cartao GetCadastroCartaoNomeNivel(Enumeracoes.ETipoCartao tipo, string endereco)
        {
            // Requests the card stored at the given memory address with "N4". It returns the
            // Cartao that SetCartaoNomeNivel builds from 15 reply characters starting at position
            // 7, with Endereco and Tipo set from the arguments. It returns null for an invalid
            // reply and whenever SetCartaoNomeNivel returns null.
            try
            {
                string comando = "N4";
                ByteArray = new byte[11];
                ByteArray[0] = Convert.ToByte('<'); //STX 1 60 3C
                ByteArray[1] = Convert.ToByte('C');
                ByteArray[2] = Convert.ToByte(Concentrador);
                ByteArray[3] = Convert.ToByte(comando[0]);
                ByteArray[4] = Convert.ToByte(comando[1]);
                ByteArray[5] = Convert.ToByte(3);  //Número de bytes restantes dessa ordem
                ByteArray[6] = Convert.ToByte(tipo);
                // The address text has to parse as a long, or the FormatException is rewrapped
                // below. operacao.LongTo2BytesRepresentation gives the two bytes written after the
                // card type.
                byte[] b = operacao.LongTo2BytesRepresentation(long.Parse(endereco));
                ByteArray[7] = b[0];
                ByteArray[8] = b[1];
                ByteArray[9] = GetCheck(ByteArray); //CHECK
                ByteArray[10] = Convert.ToByte('>'); //ETX 1 62 3E

                //Enviar comando
                if (ComunicacaoConcentrador(comando, 1, true, true))
                {
                    char checkCalculadoDoRetorno = Convert.ToChar(GetCheck(BytesRecebidos));
                    char checkRetornadoDoConcentrador = Convert.ToChar(BytesRecebidos[BytesRecebidos.Count - 2]);
                    string comandoRetornado = RetornoComunicacao.Substring(3, 2);

                    if (checkCalculadoDoRetorno == checkRetornadoDoConcentrador && comandoRetornado.Equals(comando))
                    {
                        // The reply needs at least 22 characters for this range, or Substring
                        // throws and the catch rewraps it.
                        string retorno = RetornoComunicacao.Substring(7, 15);
                        Cartao c = SetCartaoNomeNivel(retorno);
                        if (c != null)
                        {
                            c.Endereco = endereco;
                            c.Tipo = tipo;
                        }
                        return c;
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
                    mensagem = operacao.GetMensagemDeErro(ex, "Erro ao buscar os dados de um cartão/nível", GetType().Namespace, GetType().ToString(), "GetCadastroCartaoNomeNivel");

                throw new Exception(mensagem);
            }
        }

        /// <summary>
        /// Registers a card with "C2" by sending the type, the code, a ten-byte name and the level.
        /// It returns the status from an "SC" reply whose echoed command may be either "C2" or
        /// "CC", or ErroNoProcessamento otherwise.
        /// </summary>
        public Enumeracoes.EStatusComando SetCadastroDeCartaoComNomeNivel(Enumeracoes.ETipoCartao tipo, string codigo, string nome, short nivel)
        {
            try
            {
                string comando = "C2";
                ByteArray = new byte[24];
                ByteArray[0] = Convert.ToByte('<'); //STX 1 60 3C
                ByteArray[1] = Convert.ToByte('C');
                ByteArray[2] = Convert.ToByte(Concentrador);
                ByteArray[3] = Convert.ToByte(comando[0]);
                ByteArray[4] = Convert.ToByte(comando[1]);
                ByteArray[5] = Convert.ToByte(16);  //Número de bytes restantes dessa ordem
                ByteArray[6] = Convert.ToByte(tipo);
                // The code is read as hexadecimal, padded to eight characters and split into four
                // byte pairs, so "1A2B" becomes 0x00, 0x00, 0x1A and 0x2B. Only the first eight
                // characters are used when it is longer, and a pair that is not valid hex throws
                // FormatException.
                codigo = codigo.PadLeft(8, '0');
                ByteArray[7] = Convert.ToByte(codigo.Substring(0, 2), 16);
                ByteArray[8] = Convert.ToByte(codigo.Substring(2, 2), 16);
                ByteArray[9] = Convert.ToByte(codigo.Substring(4, 2), 16);
                ByteArray[10] = Convert.ToByte(codigo.Substring(6, 2), 16);
                // Up to ten name characters go into positions 11 to 20, and longer names are cut
                // at ten. Convert.ToByte throws OverflowException for a character whose code is
                // above 255.
                for (int i = 1; i <= Math.Min(nome.Length, 10); i++)
                {
                    ByteArray[10 + i] = Convert.ToByte(nome[i - 1]);
                }

                // For a shorter name the rest of the field up to position 20 is set to zero, so
                // "ANA" fills positions 11 to 13 and zeros go into 14 to 20.
                if (nome.Length < 10)
                {
                    for (int i = nome.Length + 11; i <= 20; i++)
                    {
                        ByteArray[i] = Convert.ToByte(0);
                    }
                }

                // The level sits at position 21, after the name field, so the check at position 22
                // is computed over the finished array.
                ByteArray[21] = Convert.ToByte(nivel);
                ByteArray[22] = GetCheck(ByteArray); //CHECK
                ByteArray[23] = Convert.ToByte('>'); //ETX 1 62 3E

                //Enviar comando
                if (ComunicacaoConcentrador("SC", 2, true, true))
                {
                    char checkCalculadoDoRetorno = Convert.ToChar(GetCheck(BytesRecebidos));
                    char checkRetornadoDoConcentrador = Convert.ToChar(BytesRecebidos[BytesRecebidos.Count - 2]);
                    string comandoRetornado = RetornoComunicacao.Substring(6, 2);
                    if (checkCalculadoDoRetorno == checkRetornadoDoConcentrador && (comandoRetornado.Equals(comando) || comandoRetornado.Equals("CC")))
                    {
                        return GetStatusProcessamento(RetornoComunicacao[8].ToString());
                    }
                }
                return Enumeracoes.EStatusComando.ErroNoProcessamento;
            }
            catch (Exception ex)
            {
                string mensagem;
                if (ex.Message.Contains("Erro:"))
                    mensagem = ex.Message;
                else
                    mensagem = operacao.GetMensagemDeErro(ex, "Erro ao cadastrar um cartão com nome/nivel", GetType().Namespace, GetType().ToString(), "SetCadastroDeCartaoComNomeNivel");

                throw new Exception(mensagem);
            }
        }
        #endregion
    }
}
