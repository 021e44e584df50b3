/*
 * Adapts legacy-style entry points (ref strings, VB-style result structs, Error codes) onto the
 * concentrator commands of this class, turning each EStatusComando result into a boolean, a reply
 * string or an Error value. It also builds raw frames for sending table files under command "EA"
 * (start 'I', packet 'P', end 'F') and for reading and confirming fleet registers ("LD", "CR").
 * Every frame method writes its frame into the shared ByteArray field, calls
 * ComunicacaoConcentrador, and then reads the reply through BytesRecebidos and RetornoComunicacao.
 * Each makes up to three attempts and accepts a reply only when its recomputed check byte matches
 * the one received. None of the file methods records a transfer's progress between calls.
 */
using Quadatix.Enumeracoes;
using Quadatix.Estruturas_de_Dados;

namespace Quadatix.Classes
{
    using System;
    using System.Resources;

    using LibUsbDotNet.LibUsb;

    public partial class Comunicacao: Interfaces.IComunicacao, Interfaces.IComunicacaoQuadatix
    {        
        #region Metodos          

        /// <summary>
        /// Builds a 12-character string of two-digit fields: year, month, day, hour, minute,
        /// second. Year and month come from the local clock, seconds are always "00", and only day,
        /// hour and minute come from the caller, unvalidated. For example, dia 5, hora 9 and minuto
        /// 7 give "050907" after the year and month, then "00".
        /// </summary>
        public bool SetIntClock(byte dia, byte hora, byte minuto)
        {            
            // Substring(2, 2) keeps the last two digits of a four-digit year.
            var dataEHora = DateTime.Now.Year.ToString().Substring(2, 2);                     
            dataEHora += DateTime.Now.Month.ToString().PadLeft(2, '0');
            dataEHora += dia.ToString().PadLeft(2, '0');            
            dataEHora += hora.ToString().PadLeft(2, '0');
            dataEHora += minuto.ToString().PadLeft(2, '0');
            dataEHora += "00";

            // Any status other than success, including a processing error, yields false.
            var ret = SetRelogioConcentrador(dataEHora);
            return ret == EStatusComando.ComandoProcessadoComSucesso;
        }

        /// <summary>
        /// dados needs at least 8 characters: a two-digit nozzle code, then six value characters
        /// passed on unchanged. A shorter string throws from Substring. The &amp;&amp;
        /// short-circuits, so int.Parse only runs once the code has been validated.
        /// </summary>
        public bool SetPreset(string dados)
        {            
            return validar.ValidaNumero(dados.Substring(0, 2)) && SetValorAbastecimento(int.Parse(dados.Substring(0, 2)), dados.Substring(2, 6)) == EStatusComando.ComandoProcessadoComSucesso;
        }

        /// <summary>
        /// The same text is both returned and written back through the ref argument, which serves
        /// callers that read either one.
        /// </summary>
        public string STVisualizacao(ref string dados) 
        {
            var ret = GetVisualizacao();
            dados = ret;
            return ret;
        }

        public AbastVB VBLeAbastecimento()
        {
            // A null result means there is no fueling to read. The returned struct then has value
            // false and every other field at its default.
            var abast = GetLeituraDeAbastecimento(false);
            var ret = new AbastVB {value = false};
            if (abast != null)
            {
                // The read is confirmed to the concentrator before the struct is filled, and only
                // the local object is marked ValidoApagado afterwards.
                SetConfirmacaoLeituraAbastecimento(abast);

                abast.Status = EStatusAbastecimento.ValidoApagado;

                ret.value = true;
                ret.canal = abast.Bico.Canal.ToString();
                // Date.ToString() still prints a midnight time part in the current culture, while
                // hora carries the real time of day separately.
                ret.data = abast.DataHora.Date.ToString();
                // double.Parse uses the current culture, so the decimal separator in
                // EncerranteLitro must match it.
                ret.encerrante = double.Parse(abast.Bico.EncerranteLitro);
                ret.hora = abast.DataHora.TimeOfDay.ToString();
                ret.PU = abast.ValorPorLitro;
                ret.total_dinheiro = abast.ValorAbastecido;
                ret.total_litros = abast.LitrosAbastecidos;
                // checksum and integridade are always reported true, registro as 0, and st_full
                // and tempo as empty; none of them is read from the fueling.
                ret.checksum = true;
                ret.integridade = true;
                ret.registro = 0;
                ret.st_full = string.Empty;
                ret.tempo = string.Empty;
            } 
            return ret;
        }

        public void VBLePPL(ref string dados)
        {
            // The validation guards the int.Parse below, which would throw on non-numeric text.
            if (validar.ValidaNumero(dados))
            {
                // dados must already be a valid number, and it is replaced in place by the
                // nozzle's price per litre. Otherwise, or when the nozzle gives no status, it is
                // replaced by an empty string.
                var bico = GetStatusBico(int.Parse(dados));
                dados = bico == null ? string.Empty : bico.ValorPorLitro.ToString();

            }
            else
            {
                dados = string.Empty;
            }            
        }

        /// <summary>
        /// Queries nozzles 0 to 99 with one GetStatusBico call each and fills two fixed 100-slot
        /// arrays indexed by nozzle number. A missing, nonexistent or unconfigured nozzle gets
        /// "00", and its volume stays at the double default of 0. For example, a configured nozzle
        /// 7 sets Bico[7] to "07" and Volumne[7] to its litres in the pump.
        /// </summary>
        public VBOnline VBLeVisualizacao()
        {
            var ret = new VBOnline();
            ret.Bico = new String[100];
            ret.Volumne = new Double[100];

            for (var i = 0; i < 100; i++)
            {
                var stBico = GetStatusBico(i);
                if (stBico == null)
                {
                    ret.Bico[i] = "00";
                }
                else
                {
                    if (stBico.Status == EStatusBico.Inexistente ||
                        stBico.Status == EStatusBico.SemConfiguracao)
                    {
                        ret.Bico[i] = "00";
                    }
                    else
                    {
                        // PadLeft(2) gives two digits for nozzles below 10, so a real nozzle can
                        // only read as "00" if its own number is 0.
                        ret.Bico[i] = stBico.Numero.ToString().PadLeft(2, '0');
                        ret.Volumne[i] = stBico.LitrosNaBomba;
                    }
                }
            }
            return ret;            
        }

        /// <summary>
        /// On success bico is left as passed. A non-numeric code or any non-success status replaces
        /// it with "00", which is how the caller sees the failure.
        /// </summary>
        public void VBSetAutoLibera(ref string bico)
        {
            if (!validar.ValidaNumero(bico))
            {
                bico = "00";
                return;
            }

            if (DesbloquearBico(int.Parse(bico)) != EStatusComando.ComandoProcessadoComSucesso)
            {
                bico = "00";
            }
        }

        /// <summary>
        /// Uses the same "00" failure convention as VBSetAutoLibera, but blocks the nozzle instead
        /// of releasing it.
        /// </summary>
        public void VBSetBloqueiaBico(ref string bico)
        {
            if (!validar.ValidaNumero(bico))
            {
                bico = "00";
                return;
            }

            if (BloquearBico(int.Parse(bico)) != EStatusComando.ComandoProcessadoComSucesso)
            {
                bico = "00";
            }                        
        }

        /// <summary>
        /// The outcome comes back in dados as a reply code: "Bb" for success, "?b" for bad input or
        /// a parameter error, and "?t" for a processing error. Any other status throws.
        /// </summary>
        public void VBSetPPL(ref string dados)
        {
            if (dados.Length != 6)
            {
                dados = "?b";
            }

            if (validar.ValidaNumero(dados.Substring(0, 2)))
            {
                var cod = dados.Substring(0, 2);
                // Commas are first turned into dots and then all dots are removed, so either
                // separator is stripped. For example, "054,99" sends nozzle 5 with "499", and
                // "051234" sends "1234".
                var valor = dados.Substring(2).Replace(",", ".").Replace(".","");
                switch (SetPrecoBico(int.Parse(cod), valor))
                {
                    case EStatusComando.ComandoProcessadoComSucesso:
                        dados = "Bb";
                        break;
                    case EStatusComando.ErroDeParametro:
                        dados = "?b";
                        break;
                    case EStatusComando.ErroNoProcessamento:
                        dados = "?t";
                        break;
                    default:
                        // Reached only for an EStatusComando value not listed above; the exception
                        // escapes to the caller.
                        throw new Exception("Erro desconhecido");
                }
            }
            else
            {
                dados = "?b";
            }
        }

        /// <summary>
        /// Returns true without opening anything, and np is not used.
        /// </summary>
        public bool Inicializaserial(byte np)
        {
            return true;
        }

        /// <summary>
        /// Always returns 0 and closes nothing.
        /// </summary>
        public long FechaSerial()
        {
            return 0;
        }

        public Error AutorizaAbast(string bico)
        {             
            // A non-numeric code is rejected before any command is sent, so int.Parse below cannot
            // throw.
            if (!validar.ValidaNumero(bico))
            {                
                return Error.ErroCodBico;
            }

            // Maps the release status to Error: success to None, parameter error to ErroString,
            // and processing error or any other status to ErroResposta.
            switch (DesbloquearBico(int.Parse(bico)))
            {               
                case EStatusComando.ComandoProcessadoComSucesso:
                    return Error.None;                
                case EStatusComando.ErroDeParametro:
                    return Error.ErroString;            
                case EStatusComando.ErroNoProcessamento:
                    return Error.ErroResposta;
                default:
                    return Error.ErroResposta;
            }            
        }

        public void RefPreset(string bico, double valor, ref Error status)
        {
            try
            {
                // An invalid code sets ErroCodBico and returns without sending anything.
                if (!validar.ValidaNumero(bico))
                {
                   status = Error.ErroCodBico;
                   return;
                }

                // The value goes out as centavos, with two decimals whatever the culture: 12.5
                // sends "1250" and 12.05 sends "1205".
                switch (SetValorAbastecimento(int.Parse(bico), valor.ToString("0.00").Replace(",", ".").Replace(".","")))
                {
                    case EStatusComando.ComandoProcessadoComSucesso:
                        status = Error.None;
                        break;
                    case EStatusComando.ErroDeParametro:
                        status = Error.ErroString;                        
                        break;
                    case EStatusComando.ErroNoProcessamento:
                        status = Error.ErroResposta;                        
                        break;
                    default:
                        status = Error.ErroString;
                        break;
                }                
            }
            catch (Exception e)
            {
                // Any exception from the parse or the command reaches the caller as the same
                // exception object.
                throw e;
            }
        }
    #endregion

        #region Fluxo de arquivo

        /// <summary>
        /// Sends the 15-byte start frame: '&lt;', 'C', concentrator number, "EA", a data length of
        /// 7, then 'I', the file type, the parameter, four size bytes, the check byte and '&gt;'.
        /// The length 7 counts 'I', type, parameter and the four size bytes. TipoArquivo must be
        /// exactly one character, or Convert.ToChar throws. Parametro must be 0 to 255, or
        /// Convert.ToByte throws.
        /// </summary>
        public EStatusComando InicEnvioArqTabela(string TipoArquivo, int tamanhoArquivo, short Parametro)
        {
            try
            {                
                ByteArray = new byte[15];
                ByteArray[0] = Convert.ToByte('<');                                // STX
                ByteArray[1] = Convert.ToByte('C');                                // COD. DE COMANDO
                ByteArray[2] = Convert.ToByte(Concentrador);                                      // No. DO CONCENTRADOR
                ByteArray[3] = Convert.ToByte('E');                                // COD. DE COMANDO
                ByteArray[4] = Convert.ToByte('A');                                // COD. DE COMANDO                
                ByteArray[5] = Convert.ToByte(7);                                  // TAMANHO DO CAMPO DE DADOS (7)               
                ByteArray[6] = Convert.ToByte('I');                                 // COD. DE COMANDO
                ByteArray[7] = Convert.ToByte(Convert.ToChar(TipoArquivo));
                ByteArray[8] = Convert.ToByte(Parametro);
                var array = operacao.LongTo4BytesRepresentation(tamanhoArquivo);
                ByteArray[9] = array[0];                                           // TAMANHO DO ARQUIVO            
                ByteArray[10] = array[1];                                           // TAMANHO DO ARQUIVO 
                ByteArray[11] = array[2];                                           // TAMANHO DO ARQUIVO 
                ByteArray[12] = array[3];                               // TAMANHO DO ARQUIVO 
                // The check is computed only after every earlier byte is in place, so any layout
                // change must keep this step after them.
                ByteArray[13] = GetCheck(ByteArray);                            // CHECK                          
                ByteArray[14] = Convert.ToByte('>');                                // ETX

                // An attempt counts only when the exchange succeeds and the reply's check matches.
                // The status character at reply position 8 is then translated by
                // GetStatusGravacaoArqTab. After three failed attempts the result is
                // ErroNoProcessamento.
                for (var tent = 0; tent < 3; tent++)
                {
                    if (ComunicacaoConcentrador("EA", 1, true, true))
                    {                        
                        var check = Convert.ToChar(GetCheck(BytesRecebidos));
                        // The reply's check byte sits just before its final ETX byte, hence Count
                        // - 2.
                        var checkRetorno = Convert.ToChar(BytesRecebidos[BytesRecebidos.Count - 2]);
                        var comando = RetornoComunicacao.Substring(3, 2);

                        if (check == checkRetorno)
                        {
                            var stTipo = RetornoComunicacao[8];
                            return GetStatusGravacaoArqTab(stTipo.ToString());
                        }
                    }
                }
                return EStatusComando.ErroNoProcessamento;                
            }
            catch (Exception ex)
            {                
                string mensagem;
                // A message that already contains "Erro:" is passed on unchanged, so nested
                // failures are not wrapped twice. Any other message is formatted by
                // operacao.GetMensagemDeErro with this method's name.
                if (ex.Message.Contains("Erro:"))
                {
                    mensagem = ex.Message;
                }
                else
                {
                    mensagem = operacao.GetMensagemDeErro(ex, "Erro ao enviar arquivo " + TipoArquivo, GetType().Namespace, GetType().ToString(), "InicEnvioArqTabela");
                }                
                throw new Exception(mensagem);
            }
        }

        public EStatusComando EnvioArqTabela(string TipoArquivo, short indexPacote, byte[] dadosArquivo)
        {
            try
            {                                
                // The length field is a single byte, so dadosArquivo may hold at most 252 bytes; 3
                // + 252 = 255, and anything larger makes Convert.ToByte throw.
                var tamanhoDados = 3 + dadosArquivo.Length; // COD. DE COMANDO, TIPO, PACOTE + DADOS 
                // The frame is 8 fixed bytes plus the data field. For example, 100 data bytes give
                // tamanhoDados 103 and a 111-byte frame, with the packet data at 9..108, the check
                // at 109 and ETX at 110.
                ByteArray = new byte[8 + tamanhoDados];
                ByteArray[0] = Convert.ToByte('<');                                // STX
                ByteArray[1] = Convert.ToByte('C');                                // COD. DE COMANDO
                ByteArray[2] = Convert.ToByte(Concentrador);                                      // No. DO CONCENTRADOR
                ByteArray[3] = Convert.ToByte('E');                                // COD. DE COMANDO
                ByteArray[4] = Convert.ToByte('A');                                // COD. DE COMANDO                
                ByteArray[5] = Convert.ToByte(tamanhoDados);                               // TAMANHO DO CAMPO DE DADOS               
                ByteArray[6] = Convert.ToByte('P');                                 // COD. DE COMANDO
                ByteArray[7] = Convert.ToByte(Convert.ToChar(TipoArquivo));
                // indexPacote must fit in one byte, 0 to 255, or the conversion throws.
                ByteArray[8] = Convert.ToByte(indexPacote);
                var i = 9;
                for (var j = 0; j < dadosArquivo.Length; j++)
                {
                    ByteArray[i] = dadosArquivo[j];
                    i++;
                }
                ByteArray[i] = GetCheck(ByteArray);                            // CHECK  
                i++;
                ByteArray[i] = Convert.ToByte('>');                                // ETX

                // Retry, check comparison and status position follow InicEnvioArqTabela: status at
                // reply index 8, ErroNoProcessamento after three failures.
                for (var tent = 0; tent < 3; tent++)
                {
                    if (ComunicacaoConcentrador("EA", 1, true, true))
                    {                        
                        var check = Convert.ToChar(GetCheck(BytesRecebidos));
                        var checkRetorno = Convert.ToChar(BytesRecebidos[BytesRecebidos.Count - 2]);
                        var comando = RetornoComunicacao.Substring(3, 2);

                        if (check == checkRetorno)
                        {
                            var stTipo = RetornoComunicacao[8];
                            return GetStatusGravacaoArqTab(stTipo.ToString());
                        }
                    }
                }
                return EStatusComando.ErroNoProcessamento;                
            }
            catch (Exception ex)
            {                
                string mensagem;
                // Passes "Erro:" messages through unchanged and wraps others with this method's
                // name, as in InicEnvioArqTabela.
                if (ex.Message.Contains("Erro:"))
                {
                    mensagem = ex.Message;
                }
                else
                {
                    mensagem = operacao.GetMensagemDeErro(ex, "Erro ao enviar arquivo " + TipoArquivo, GetType().Namespace, GetType().ToString(), "EnvioArqTabela");
                }                
                throw new Exception(mensagem);
            }
        }

        /// <summary>
        /// Sends the 11-byte end frame: 'F', the file type and the parameter in a 3-byte data
        /// field. The parameter has the same 0 to 255 limit as the start frame.
        /// </summary>
        public EStatusComando FimEnvioArqTabela(string TipoArquivo, short Parametro)
        {
            try
            {
                ByteArray = new byte[11];
                ByteArray[0] = Convert.ToByte('<');                                // STX
                ByteArray[1] = Convert.ToByte('C');                                // COD. DE COMANDO
                ByteArray[2] = Convert.ToByte(Concentrador);                                      // No. DO CONCENTRADOR
                ByteArray[3] = Convert.ToByte('E');                                // COD. DE COMANDO
                ByteArray[4] = Convert.ToByte('A');                                // COD. DE COMANDO                
                ByteArray[5] = Convert.ToByte(3);                                  // TAMANHO DO CAMPO DE DADOS (3)               
                ByteArray[6] = Convert.ToByte('F');                                 // COD. DE COMANDO
                ByteArray[7] = Convert.ToByte(Convert.ToChar(TipoArquivo));
                ByteArray[8] = Convert.ToByte(Parametro);
                ByteArray[9] = GetCheck(ByteArray);                            // CHECK                          
                ByteArray[10] = Convert.ToByte('>');                                // ETX

                for (var tent = 0; tent < 3; tent++)
                {
                    if (ComunicacaoConcentrador("EA", 1, true, true))
                    {                        
                        var check = Convert.ToChar(GetCheck(BytesRecebidos));
                        var checkRetorno = Convert.ToChar(BytesRecebidos[BytesRecebidos.Count - 2]);
                        var comando = RetornoComunicacao.Substring(3, 2);

                        // Unlike the start and packet frames, this reply's status character is
                        // read at index 9, not 8.
                        if (check == checkRetorno)
                        {
                            var stTipo = RetornoComunicacao[9];
                            return GetStatusGravacaoArqTab(stTipo.ToString());
                        }
                    }
                }
                return EStatusComando.ErroNoProcessamento;                
            }
            catch (Exception ex)
            {                
                string mensagem;
                // Uses the same "Erro:" pass-through and wrapping as the other file methods.
                if (ex.Message.Contains("Erro:"))
                {
                    mensagem = ex.Message;
                }
                else
                {
                    mensagem = operacao.GetMensagemDeErro(ex, "Erro ao enviar arquivo " + TipoArquivo, GetType().Namespace, GetType().ToString(), "FimEnvioArqTabela");
                }                
                throw new Exception(mensagem);
            }
        }
        #endregion

        #region Quadatix Frota

        /// <summary>
        /// Leitura dos registros de Quadatix Frota existentes no Concentrador
        /// </summary>
        public byte[] LeituraRegsFrota()
        {
            // Sends an 8-byte "LD" request with an empty data field. The reply's byte 5 gives the
            // payload length, and the payload starts at byte 6. For example, a length byte of 12
            // returns reply bytes 6 through 17.
            try
            {
                ByteArray = new byte[8];
                ByteArray[0] = Convert.ToByte('<');                                //STX
                ByteArray[1] = Convert.ToByte('C');                                //COD. DE COMANDO
                ByteArray[2] = Convert.ToByte(Concentrador);                                       //No. DO CONCENTRADOR
                ByteArray[3] = Convert.ToByte('L');                                //COD. DE COMANDO
                ByteArray[4] = Convert.ToByte('D');                                //COD. DE COMANDO            
                ByteArray[5] = Convert.ToByte(0);                                  //TAMANHO DO CAMPO DE DADOS (0)                                
                ByteArray[6] = GetCheck(ByteArray);                                //CHECK                            
                ByteArray[7] = Convert.ToByte('>');                                //ETX

                for (var tent = 0; tent < 3; tent++)
                {
                    if (ComunicacaoConcentrador("LD", 1, true, true))
                    {     
                        var check = Convert.ToChar(GetCheck(BytesRecebidos));
                        var checkRetorno = Convert.ToChar(BytesRecebidos[BytesRecebidos.Count - 2]);
                        var comando = RetornoComunicacao.Substring(6, 2);
                        if (check == checkRetorno)
                        {
                            var tamGrav = Convert.ToInt32(BytesRecebidos[5]);
                            byte[] dados;
                            // A zero length returns the one-byte array {0} rather than an empty
                            // one. A caller can tell it apart from null, which is returned only
                            // after three failed attempts.
                            if (tamGrav == 0)
                            {
                                dados = new byte[1];
                                dados[0] = 0;
                            }
                            else
                            {
                                dados = new byte[tamGrav];
                                // BytesRecebidos is copied to an array first because Array.Copy
                                // needs an Array source.
                                Array.Copy(BytesRecebidos.ToArray(), 6, dados, 0, tamGrav);
                            }                            
                            return dados;
                        }
                    }
                }
                return null;
                
            }
            catch (Exception ex)
            {                
                string mensagem;
                // Passes "Erro:" messages through unchanged and wraps others as a fleet-register
                // read failure.
                if (ex.Message.Contains("Erro:"))
                {
                    mensagem = ex.Message;
                }
                else
                {
                    mensagem = operacao.GetMensagemDeErro(ex, "Erro ao ler registros do Quadatix Frota", GetType().Namespace, GetType().ToString(), "LeituraRegsFrota");
                }                
                throw new Exception(mensagem);
            }
        }

        /// <summary>
        /// Confirmação de recebimento do registro de Quadatix Frota
        /// </summary>        
        public bool ConfirmaRegFrota(char Arquivo, short Versao, int IdRegistro)
        {
            // Stays false unless a reply passes every check below.
            var ret = false;

            try
            {
                // Builds a 14-byte "CR" frame whose 6-byte data field holds the file character,
                // the version and the four ID bytes. Arquivo and Versao must each fit in one byte,
                // or the conversion throws.
                ByteArray = new byte[14];
                ByteArray[0] = Convert.ToByte('<');                                //STX
                ByteArray[1] = Convert.ToByte('C');                                //COD. DE COMANDO
                ByteArray[2] = Convert.ToByte(Concentrador);                                       //No. DO CONCENTRADOR
                ByteArray[3] = Convert.ToByte('C');                                //COD. DE COMANDO
                ByteArray[4] = Convert.ToByte('R');                                //COD. DE COMANDO            
                ByteArray[5] = Convert.ToByte(6);                                  //TAMANHO DO CAMPO DE DADOS (6)                               
                ByteArray[6] = Convert.ToByte(Arquivo);                                 //COD. DE COMANDO
                ByteArray[7] = Convert.ToByte(Versao);   
                var array = operacao.LongTo4BytesRepresentation(IdRegistro);
                ByteArray[8] = array[0];                                //ID REGISTRO
                ByteArray[9] = array[1];                                //ID REGISTRO
                ByteArray[10] = array[2];                               //ID REGISTRO
                ByteArray[11] = array[3];                               //ID REGISTRO
                ByteArray[12] = GetCheck(ByteArray);                                //CHECK                            
                ByteArray[13] = Convert.ToByte('>');                                //ETX

                for (var tent = 0; tent < 3; tent++)
                {
                    if (ComunicacaoConcentrador("CR", 1, true, true))
                    {                        
                        var check = Convert.ToChar(GetCheck(BytesRecebidos));
                        var checkRetorno = Convert.ToChar(BytesRecebidos[BytesRecebidos.Count - 2]);
                        var comando = RetornoComunicacao.Substring(6, 2);
                        // A reply is accepted only if all of these hold: the check matches, "CR"
                        // appears at reply positions 6 and 7, there are more than 12 bytes, and
                        // position 8 repeats Arquivo. A reply failing any of these tests leads to
                        // another attempt.
                        if (check == checkRetorno && comando == "CR" && BytesRecebidos.Count > 12 &&
                            RetornoComunicacao[8] == Arquivo)
                        {
                            ret = true;
                            // Reply bytes 9 to 12 must echo the four ID bytes sent. A mismatch
                            // returns false at once, without retrying.
                            for (var i = 0; i < 4; i++)
                            {
                                if (BytesRecebidos[i + 9] != array[i])
                                    ret = false;
                            }
                            return ret;
                        }
                    }
                }
                // Reached after three attempts with no acceptable reply.
                return ret;
            }
            catch (Exception ex)
            {                
                string mensagem;
                // Passes "Erro:" messages through unchanged and wraps others as a fleet-register
                // confirmation failure.
                if (ex.Message.Contains("Erro:"))
                {
                    mensagem = ex.Message;
                }
                else
                {
                    mensagem = operacao.GetMensagemDeErro(ex, "Erro ao confirmar registro Quadatix Frota", GetType().Namespace, GetType().ToString(), "ConfirmaRegFrota");
                }                
                throw new Exception(mensagem);
            }
        }

        #endregion
    }

}
