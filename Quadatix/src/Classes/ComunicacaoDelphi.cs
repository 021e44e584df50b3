/*
 * Adapts the controller operations of the partial ComunicacaoDelphi class to the call shapes of
 * IComunicacaoDelphi: 100-slot arrays, fixed-width strings, ref parameters, and Error values or
 * short text codes. Most methods call a helper of the same class, such as GetStatusBico,
 * GetLeituraDeAbastecimento or SetValorAbastecimento, and then translate the result. Nozzle
 * numbers that arrive as strings pass through validar.ValidaNumero before int.Parse, and a failed
 * check becomes an error code rather than an exception. Several readers build the same
 * 30-character fuelling record from an Abastecimento and append GetCheck2 of it.
 * LeStatusTodosBicos is the one method here that fills ByteArray itself and reads BytesRecebidos
 * and RetornoComunicacao after ComunicacaoConcentrador.
 */
using System;
using Quadatix.Enumeracoes;
using Quadatix.Estruturas_de_Dados;
using Quadatix.Interfaces;
using Operacoes.Classes;

namespace Quadatix.Classes
{
	public partial class ComunicacaoDelphi : IComunicacaoDelphi, IDisposable
	{
        #region Métodos Implementados

        /// <summary>
        /// Builds one StOptions entry per slot by asking GetStatusBico about each nozzle. Each
        /// status collapses into four outcomes: Livre stays Livre; any locked or occupied state
        /// becomes Bloqueada; both release-request states become SolicitaLib; an absent nozzle, no
        /// communication or no configuration becomes Falha.
        /// </summary>
        public MultiStatus LeStatus()
        {
            var retornoStatusBico = new Bico();
            var status = new MultiStatus();

            try
            {
                // The array always has 100 slots. A slot whose status matches no case keeps the
                // enum's default value, because nothing is written to it.
                status.Status = new StOptions[100];

                for (var i = 0; i < 100; i++)
                {
                    // Slot i holds nozzle i + 1, so nozzles 1 to 100 are queried. For example,
                    // slot 0 reports nozzle 1.
                    retornoStatusBico = GetStatusBico(i + 1);

                    // A null reply is treated like an unreachable nozzle, so the loop goes on and
                    // every other slot is still filled.
                    if (retornoStatusBico == null)
                    {
                        status.Status[i] = StOptions.Falha;
                    }
                    else
                    {
                        switch (retornoStatusBico.Status)
                        {
                            case EStatusBico.Inexistente:
                                status.Status[i] = StOptions.Falha;
                                break;
                            case EStatusBico.Livre:
                                status.Status[i] = StOptions.Livre;
                                break;
                            case EStatusBico.LivreBloqueada:
                                status.Status[i] = StOptions.Bloqueada;
                                break;
                            case EStatusBico.OcupadaBloqueada:
                                status.Status[i] = StOptions.Bloqueada;
                                break;
                            case EStatusBico.Ocupado:
                                status.Status[i] = StOptions.Bloqueada;
                                break;
                            case EStatusBico.Bloqueado:
                                status.Status[i] = StOptions.Bloqueada;
                                break;
                            case EStatusBico.SemComunicacao:
                                status.Status[i] = StOptions.Falha;
                                break;
                            case EStatusBico.SemConfiguracao:
                                status.Status[i] = StOptions.Falha;
                                break;
                            case EStatusBico.SolicitandoLiberacaoComCartao:
                                status.Status[i] = StOptions.SolicitaLib;
                                break;
                            case EStatusBico.SolicitandoLiberacaoSemCartao:
                                status.Status[i] = StOptions.SolicitaLib;
                                break;
                        }
                    }
                }

                return status;
            }
            catch (Exception e)
            {
                throw e;
            }
        }                

        /// <summary>
        /// Same mapping and numbering as LeStatus, but each slot holds the enum member's name as
        /// text, for example "Bloqueada", rather than the enum value.
        /// </summary>
        public StStatus2 LeStatusVB()
        {
            var retornoStatusBico = new Bico();
            var status = new StStatus2();

            try
            {
                // A slot whose status matches no case stays null, since the string array starts
                // out with nulls.
                status.Posição = new string[100];

                for (var i = 0; i < 100; i++)
                {
                    retornoStatusBico = GetStatusBico(i + 1);

                    if (retornoStatusBico == null)
                        status.Posição[i] = StOptions.Falha.ToString();
                    else
                    {
                        switch (retornoStatusBico.Status)
                        {
                            case EStatusBico.Inexistente:
                                status.Posição[i] = StOptions.Falha.ToString();
                                break;
                            case EStatusBico.Livre:
                                status.Posição[i] = StOptions.Livre.ToString();
                                break;
                            case EStatusBico.LivreBloqueada:
                                status.Posição[i] = StOptions.Bloqueada.ToString();
                                break;
                            case EStatusBico.OcupadaBloqueada:
                                status.Posição[i] = StOptions.Bloqueada.ToString();
                                break;
                            case EStatusBico.Ocupado:
                                status.Posição[i] = StOptions.Bloqueada.ToString();
                                break;
                            case EStatusBico.Bloqueado:
                                status.Posição[i] = StOptions.Bloqueada.ToString();
                                break;
                            case EStatusBico.SemComunicacao:
                                status.Posição[i] = StOptions.Falha.ToString();
                                break;
                            case EStatusBico.SemConfiguracao:
                                status.Posição[i] = StOptions.Falha.ToString();
                                break;
                            case EStatusBico.SolicitandoLiberacaoComCartao:
                                status.Posição[i] = StOptions.SolicitaLib.ToString();
                                break;
                            case EStatusBico.SolicitandoLiberacaoSemCartao:
                                status.Posição[i] = StOptions.SolicitaLib.ToString();
                                break;
                        }
                    }
                }

                return status;
            }
            catch (Exception e)
            {
                throw e;
            }
        }
       
        /// <summary>
        /// Returns one totalizer reading for a nozzle: "$" selects EncerranteValor and "L" selects
        /// EncerranteLitro. An invalid nozzle string or any other mode gives the text "FALHA".
        /// </summary>
        public string LeSTEncerrante(string modo, string bico)
        {
            var encerrante = new Encerrante();
            var bicoComEncerrante = new Bico();

            try
            {

                // The check runs before int.Parse, so a non-numeric nozzle returns "FALHA" instead
                // of throwing a FormatException.
                if (validar.ValidaNumero(bico))
                {
                    bicoComEncerrante = GetEncerrantesBico(int.Parse(bico));
                    encerrante.Bico = bico;

                    // The mode match is exact and case-sensitive, so "l" falls to the default and
                    // gives "FALHA".
                    switch (modo)
                    {
                        case "$":
                            return bicoComEncerrante.EncerranteValor;
                        case "L":
                            return bicoComEncerrante.EncerranteLitro;
                        default:
                            return "FALHA";
                    }
                }
                else
                    return "FALHA";
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Formats the current fuelling reading as a fixed record: value (6), litres (6), unit
        /// price (4), price decimals (2), "0000" (4), nozzle (2), day (2), hour (2), minute (2).
        /// That is 30 characters, followed by GetCheck2 of those 30. With no reading it returns
        /// "0".
        /// </summary>
        public string LeStReduzida()
        {
            var dados = (Abastecimento)null;
            var strRetorno = string.Empty;
                        
            try
            {
                dados = GetLeituraDeAbastecimento();

                // A null reading gives the single character "0", which no caller can confuse with
                // a full record because a record is always longer.
                if (dados != null)
                {
                    // Printed with two decimals in the current culture, then commas removed and
                    // zero-padded. For example, with a comma culture 50.00 becomes "50,00", then
                    // "5000", then "005000". Substring keeps the leftmost six, so 12345.67 becomes
                    // "123456".
                    strRetorno = dados.ValorAbastecido.ToString("F2").Replace(",", "").PadLeft(6, '0').Substring(0, 6);
                    // The decimal count comes from CasaDecimalLitro. For example, 20.5 litres with
                    // 3 decimals becomes "20,500", then "20500", then "020500".
                    strRetorno += dados.LitrosAbastecidos.ToString("F" + dados.CasaDecimalLitro).Replace(",", "").PadLeft(6, '0').Substring(0, 6);
                    // Only four characters remain for the price. With CasaDecimalValorPorLitro =
                    // 3, 5.899 becomes "5,899" and then "5899". The next field records the 3, so
                    // the decimal point can be placed again.
                    strRetorno += dados.ValorPorLitro.ToString("F" + dados.CasaDecimalValorPorLitro).Replace(",", "").PadLeft(4, '0').Substring(0, 4);
                    strRetorno += dados.CasaDecimalValorPorLitro.ToString().PadLeft(2, '0').Substring(0, 2);
                    strRetorno += "0000"; // Placa
                    // Substring(0, 2) keeps the leading digits, so a nozzle number above 99 is
                    // cut. For example, 123 becomes "12".
                    strRetorno += dados.Bico.Numero.ToString().PadLeft(2, '0').Substring(0, 2);
                    // Only day, hour and minute of DataHora are sent. Month, year and seconds are
                    // not part of the record.
                    strRetorno += dados.DataHora.Day.ToString().PadLeft(2, '0').Substring(0, 2);
                    strRetorno += dados.DataHora.Hour.ToString().PadLeft(2, '0').Substring(0, 2);
                    strRetorno += dados.DataHora.Minute.ToString().PadLeft(2, '0').Substring(0, 2);
                    // The check is computed over the 30 characters already built, so every field
                    // must be appended before this line.
                    strRetorno += GetCheck2(strRetorno);
                
                    return strRetorno;
                }
                else
                    return "0";
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Same 30-character record plus check as LeStReduzida, but it is built from the stored
        /// fuelling at the given memory address rather than from the current reading.
        /// </summary>
        public string LeStRegistro(int endereco)
        {
            var dados = (Abastecimento)null;
            var strRetorno = string.Empty;

            try
            {
                // The address is passed on as its decimal text. For example, 42 becomes "42".
                dados = GetMemoriaDeAbastecimentos(endereco.ToString());

                if (dados != null)
                {
                    strRetorno = dados.ValorAbastecido.ToString("F2").Replace(",", "").PadLeft(6, '0').Substring(0, 6);
                    strRetorno += dados.LitrosAbastecidos.ToString("F" + dados.CasaDecimalLitro).Replace(",", "").PadLeft(6, '0').Substring(0, 6);
                    strRetorno += dados.ValorPorLitro.ToString("F" + dados.CasaDecimalValorPorLitro).Replace(",", "").PadLeft(4, '0').Substring(0, 4);
                    strRetorno += dados.CasaDecimalValorPorLitro.ToString().PadLeft(2, '0').Substring(0, 2);
                    strRetorno += "0000"; // Placa
                    strRetorno += dados.Bico.Numero.ToString().PadLeft(2, '0').Substring(0, 2);
                    strRetorno += dados.DataHora.Day.ToString().PadLeft(2, '0').Substring(0, 2);
                    strRetorno += dados.DataHora.Hour.ToString().PadLeft(2, '0').Substring(0, 2);
                    strRetorno += dados.DataHora.Minute.ToString().PadLeft(2, '0').Substring(0, 2);
                    strRetorno += GetCheck2(strRetorno);
                    
                    return strRetorno;
                }
                else
                    return "0";
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Builds the same record as LeStReduzida and also writes it into the ref argument, so
        /// callers can read it either way.
        /// </summary>
        public string LeStringAb(ref string dados)
        {
            var abast = (Abastecimento)null;
            var strRetorno = string.Empty;

            try
            {
                abast = GetLeituraDeAbastecimento();

                if (abast != null)
                {
                    strRetorno = abast.ValorAbastecido.ToString("F2").Replace(",", "").PadLeft(6, '0').Substring(0, 6);
                    strRetorno += abast.LitrosAbastecidos.ToString("F" + abast.CasaDecimalLitro).Replace(",", "").PadLeft(6, '0').Substring(0, 6);
                    strRetorno += abast.ValorPorLitro.ToString("F" + abast.CasaDecimalValorPorLitro).Replace(",", "").PadLeft(4, '0').Substring(0, 4);
                    strRetorno += abast.CasaDecimalValorPorLitro.ToString().PadLeft(2, '0').Substring(0, 2);
                    strRetorno += "0000"; // Placa
                    strRetorno += abast.Bico.Numero.ToString().PadLeft(2, '0').Substring(0, 2);
                    strRetorno += abast.DataHora.Day.ToString().PadLeft(2, '0').Substring(0, 2);
                    strRetorno += abast.DataHora.Hour.ToString().PadLeft(2, '0').Substring(0, 2);
                    strRetorno += abast.DataHora.Minute.ToString().PadLeft(2, '0').Substring(0, 2);
                    strRetorno += GetCheck2(strRetorno);
                    
                    // The ref argument is written only on success. When there is no reading, it
                    // keeps whatever the caller passed in, while the return value is "0".
                    dados = strRetorno;

                    return strRetorno;
                }
                else
                    return "0";
            }
            catch(Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Produces the same output as LeStReduzida, with the record or "0" as the return value.
        /// </summary>
        public string LeStringAbVB()
        {
            var dados = (Abastecimento)null;
            var strRetorno = string.Empty;
                        
            try
            {
                dados = GetLeituraDeAbastecimento();

                if (dados != null)
                {
                    strRetorno = dados.ValorAbastecido.ToString("F2").Replace(",", "").PadLeft(6, '0').Substring(0, 6);
                    strRetorno += dados.LitrosAbastecidos.ToString("F" + dados.CasaDecimalLitro).Replace(",", "").PadLeft(6, '0').Substring(0, 6);
                    strRetorno += dados.ValorPorLitro.ToString("F" + dados.CasaDecimalValorPorLitro).Replace(",", "").PadLeft(4, '0').Substring(0, 4);
                    strRetorno += dados.CasaDecimalValorPorLitro.ToString().PadLeft(2, '0').Substring(0, 2);
                    strRetorno += "0000"; // Placa
                    strRetorno += dados.Bico.Numero.ToString().PadLeft(2, '0').Substring(0, 2);
                    strRetorno += dados.DataHora.Day.ToString().PadLeft(2, '0').Substring(0, 2);
                    strRetorno += dados.DataHora.Hour.ToString().PadLeft(2, '0').Substring(0, 2);
                    strRetorno += dados.DataHora.Minute.ToString().PadLeft(2, '0').Substring(0, 2);
                    strRetorno += GetCheck2(strRetorno);
                                        
                    return strRetorno;
                }
                else
                    return "0";                
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Builds the same record as LeStReduzida but returns nothing. The result goes into
        /// dados.Value, which is the only output.
        /// </summary>
        public void LeStringX(ref Retorno2 dados)
        {
            var abast = (Abastecimento)null;
            var strRetorno = string.Empty;

            try
            {
                abast = GetLeituraDeAbastecimento();

                if (abast != null)
                {
                    strRetorno = abast.ValorAbastecido.ToString("F2").Replace(",", "").PadLeft(6, '0').Substring(0, 6);
                    strRetorno += abast.LitrosAbastecidos.ToString("F" + abast.CasaDecimalLitro).Replace(",", "").PadLeft(6, '0').Substring(0, 6);
                    strRetorno += abast.ValorPorLitro.ToString("F" + abast.CasaDecimalValorPorLitro).Replace(",", "").PadLeft(4, '0').Substring(0, 4);
                    strRetorno += abast.CasaDecimalValorPorLitro.ToString().PadLeft(2, '0').Substring(0, 2);
                    strRetorno += "0000"; // Placa
                    strRetorno += abast.Bico.Numero.ToString().PadLeft(2, '0').Substring(0, 2);
                    strRetorno += abast.DataHora.Day.ToString().PadLeft(2, '0').Substring(0, 2);
                    strRetorno += abast.DataHora.Hour.ToString().PadLeft(2, '0').Substring(0, 2);
                    strRetorno += abast.DataHora.Minute.ToString().PadLeft(2, '0').Substring(0, 2);
                    strRetorno += GetCheck2(strRetorno);
                   
                    dados.Value = strRetorno;
                }
                else 
                {
                    // Here an absent reading is reported as an empty string rather than the "0"
                    // used by the string-returning variants.
                    dados.Value = string.Empty;
                }
            }
            catch(Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Struct form of LeSTEncerrante. It fills Bico and Encerrante rather than returning text.
        /// </summary>
        public stEncerrante LeStructEncerrante(string modo, string bico)
        {
            var bicoEncerrante = new Bico();
            var retorno = new stEncerrante();

            try
            {              

                // When the nozzle string is not numeric, nothing is queried and retorno comes back
                // without Bico or Encerrante being set.
                if (validar.ValidaNumero(bico))
                {
                    bicoEncerrante = GetEncerrantesBico(int.Parse(bico));
                    retorno.Bico = bico;

                    switch (modo)
                    {
                        case "$":
                            retorno.Encerrante = bicoEncerrante.EncerranteValor;
                            break;
                        case "L":
                            retorno.Encerrante = bicoEncerrante.EncerranteLitro;
                            break;
                        // An unknown mode still records Bico but leaves Encerrante empty, unlike
                        // the "FALHA" text of LeSTEncerrante.
                        default:
                            retorno.Encerrante = string.Empty;
                            break;
                    }
                }

                return retorno;
            }
            catch (Exception e)
            {
                throw e;
            }
        }
        
        /// <summary>
        /// Returns the nozzle's unit price from GetPrecoDoBico as text. When the nozzle string is
        /// not numeric, the struct is returned untouched.
        /// </summary>
        public stPPl LeStructPPL(string bico)
        {
            var bicoComPreco = new Bico();
            var retorno = new stPPl();

            try
            {                                

                if (validar.ValidaNumero(bico))
                {
                    bicoComPreco = GetPrecoDoBico(int.Parse(bico));
                    retorno.Bico = bico;
                    // ToString uses the current culture and no fixed format, so the decimal
                    // separator and the digit count follow the runtime settings.
                    retorno.PPL = bicoComPreco.ValorPorLitro.ToString();                   
                }

                return retorno;
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Hands the caller's ref struct straight to CobLeStructSt, which does all the work.
        /// </summary>
        public void LeStructSt(ref Abast2 dados)
        {
            CobLeStructSt(ref dados);
        }

        /// <summary>
        /// Concatenates one letter per nozzle: L free, B locked, A occupied, E release requested, F
        /// absent, unreachable, unconfigured or null. A status that matches no case adds no letter,
        /// so the text is exactly 100 characters only when every status is matched.
        /// </summary>
        public StStatus LeStStatus()
        {
            var retGetStatusBico = new Bico();
            var status = new StStatus();

            try
            {
                status.Value = string.Empty;

                for (var i = 0; i < 100; i++)
                {
                    // Unlike LeStatus, the loop index is passed as it is, so nozzles 0 to 99 are
                    // queried.
                    retGetStatusBico = GetStatusBico(i);

                    if (retGetStatusBico == null)
                    {
                        status.Value += "F";
                    }
                    else
                    {
                        // Unlike LeStatus, Ocupado has its own letter "A" here instead of sharing
                        // "B" with the locked states.
                        switch (retGetStatusBico.Status)
                        {
                            case EStatusBico.Inexistente:
                                status.Value += "F";
                                break;
                            case EStatusBico.Livre:
                                status.Value += "L";
                                break;
                            case EStatusBico.LivreBloqueada:
                                status.Value += "B";
                                break;
                            case EStatusBico.OcupadaBloqueada:
                                status.Value += "B";
                                break;
                            case EStatusBico.Bloqueado:
                                status.Value += "B";
                                break;
                            case EStatusBico.Ocupado:
                                status.Value += "A";
                                break;
                            case EStatusBico.SemComunicacao:
                                status.Value += "F";
                                break;
                            case EStatusBico.SemConfiguracao:
                                status.Value += "F";
                                break;
                            case EStatusBico.SolicitandoLiberacaoComCartao:
                                status.Value += "E";
                                break;
                            case EStatusBico.SolicitandoLiberacaoSemCartao:
                                status.Value += "E";
                                break;
                        }
                    }                   
                }

                return status;
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Same letters and 0 to 99 numbering as LeStStatus, returned as a plain string.
        /// </summary>
        public string LeStStatus2()
        {
            var retGetStatusBico = new Bico();

            try
            {
                // The leading "S" means a full answer is 101 characters: the prefix plus one
                // letter per nozzle.
                string status = "S";

                for (var i = 0; i < 100; i++)
                {
                    retGetStatusBico = GetStatusBico(i);

                    if (retGetStatusBico == null)
                    {
                        status += "F";
                    }
                    else
                    {
                        switch (retGetStatusBico.Status)
                        {
                            case EStatusBico.Inexistente:
                                status += "F";
                                break;
                            case EStatusBico.Livre:
                                status += "L";
                                break;
                            case EStatusBico.LivreBloqueada:
                                status += "B";
                                break;
                            case EStatusBico.OcupadaBloqueada:
                                status += "B";
                                break;
                            case EStatusBico.Ocupado:
                                status += "A";
                                break;
                            case EStatusBico.Bloqueado:
                                status += "B";
                                break;
                            case EStatusBico.SemComunicacao:
                                status += "F";
                                break;
                            case EStatusBico.SemConfiguracao:
                                status += "F";
                                break;
                            case EStatusBico.SolicitandoLiberacaoComCartao:
                                status += "E";
                                break;
                            case EStatusBico.SolicitandoLiberacaoSemCartao:
                                status += "E";
                                break;
                        }
                    }
                }

                return status;
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Asks the controller for all nozzle states in one exchange and returns the 100-character
        /// status field. An empty string means the exchange failed, the check did not match or the
        /// reply was for another command.
        /// </summary>
        public string LeStatusTodosBicos()
        {
            var statusDosBicos = "";

            try
            {
                // The frame goes into the shared ByteArray field rather than being passed as an
                // argument, so it must be complete before ComunicacaoConcentrador runs.
                ByteArray = new byte[8];
                ByteArray[0] = Convert.ToByte('<');
                ByteArray[1] = Convert.ToByte('C');
                ByteArray[2] = Convert.ToByte(Concentrador);
                ByteArray[3] = Convert.ToByte('S');
                ByteArray[4] = Convert.ToByte('S');
                ByteArray[5] = Convert.ToByte(0);
                // GetCheck runs while slot 6 still holds the zero from array creation, so the
                // check covers the frame with that slot empty. Slot 7 is written only afterwards.
                ByteArray[6] = GetCheck(ByteArray);
                ByteArray[7] = Convert.ToByte('>');

                // On success, ComunicacaoConcentrador leaves the reply in BytesRecebidos and
                // RetornoComunicacao, which the lines below read. The last argument is true for
                // every transport other than TCPIP.
                if (ComunicacaoConcentrador("SS", 1, true, tipoComunicacao != ETipoComunicacao.TCPIP))
                {
                    // The reply's check is recomputed locally with the same GetCheck used on the
                    // outgoing frame.
                    var checkCalculadoDoRetorno = Convert.ToChar(GetCheck(BytesRecebidos));
                    // The controller's check sits just before the closing byte, in the
                    // second-to-last position of the reply.
                    var checkRetornadoDoConcentrador = Convert.ToChar(BytesRecebidos[BytesRecebidos.Count - 2]);
                    // Characters 3 and 4 of the reply carry the command echo. Only "SS" is
                    // accepted, so a reply to some other command is ignored.
                    var comando = RetornoComunicacao.Substring(3,2);

                    if (checkCalculadoDoRetorno == checkRetornadoDoConcentrador && comando.Equals("SS"))
                    {
                        // The 100 status characters start at offset 6. A shorter reply makes
                        // Substring throw, and the catch below turns that into an error message.
                        statusDosBicos = RetornoComunicacao.Substring(6, 100);
                    }
                }

                
               return statusDosBicos;
            }
            catch (Exception ex)
            {
                string erro;

                // A message that already contains "Erro:" is thrown again unchanged, so it is not
                // wrapped a second time by GetMensagemDeErro.
                if (ex.Message.Contains("Erro:"))
                {
                    erro = ex.Message;
                }
                else
                {
                    erro = operacao.GetMensagemDeErro(ex, "Erro ao buscar a data e hora do concentrador", GetType().Namespace, GetType().ToString(), "LeStatusTodosBicos");
                }

                throw new Exception(erro);
            }
        }

        /// <summary>
        /// Lists the number and the litres on the pump for each slot, querying nozzles 0 to 99
        /// directly. Slots with no usable nozzle show "00".
        /// </summary>
        public OnLine LeVisualizacao()
        {
            var retGetStatusBico = new Bico();
            var bicos = new OnLine();

            try
            {
                bicos.Litragem = new double[100];
                bicos.Bico = new string[100];

                for (var i = 0; i < 100; i++)
                {
                    // A null reply, or a nozzle that is absent or unconfigured, is marked "00" and
                    // its Litragem keeps the default 0.
                    retGetStatusBico = GetStatusBico(i);

                    if (retGetStatusBico == null)
                    {
                        bicos.Bico[i] = "00";
                    }
                    else
                    {
                        if (retGetStatusBico.Status == EStatusBico.Inexistente 
                        || retGetStatusBico.Status == EStatusBico.SemConfiguracao)
                        {
                            bicos.Bico[i] = "00";
                        }
                        else
                        {
                            bicos.Bico[i] = retGetStatusBico.Numero.ToString().PadLeft(2, '0');
                            // Other states, including blocked or without communication, still
                            // report their number and litres.
                            bicos.Litragem[i] = retGetStatusBico.LitrosNaBomba;
                        }
                    }
                }

                return bicos;
            }
            catch(Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Sends a money preset to a nozzle and translates the controller's status into Error:
        /// success gives None, a parameter error gives ErroString, a processing error gives
        /// ErroResposta, and anything else gives ErroString.
        /// </summary>
        public Error Preset(string bico, double valor)
        {
            try
            {
                // A non-numeric nozzle is rejected before any communication takes place.
                if (!validar.ValidaNumero(bico))
                    return Error.ErroCodBico;

                // The double is printed with two decimals and turned into digits only, because both
                // "," and "." are removed: the controller reads centavos. For example, 12.5 becomes
                // "1250".
                switch (SetValorAbastecimento(int.Parse(bico), valor.ToString("0.00").Replace(",", ".").Replace(".", "")))
                {
                    case EStatusComando.ComandoProcessadoComSucesso:
                        return Error.None;
                    case EStatusComando.ErroDeParametro:
                        return Error.ErroString;
                    case EStatusComando.ErroNoProcessamento:
                        return Error.ErroResposta;
                    default:
                        return Error.ErroString;
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Ref wrapper: the Error from AlteraPreco is written into status rather than returned.
        /// </summary>
        public void RefAltPreco(string bico, double preco, byte decimais, ref Error status)
        {
            try
            {
                status = AlteraPreco(bico, preco, decimais);
            }
            catch(Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Ref wrapper: the Error from AutoLibera is written into status.
        /// </summary>
        public void RefAutoLibera(string bico, ref Error status)
        {
            try
            {
                status = AutoLibera(bico);
            }
            catch(Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Ref wrapper: the Error from BloqueiaBico is written into status.
        /// </summary>
        public void RefBloqueiaBico(string bico, ref Error status)
        {
            try
            {
                status = BloqueiaBico(bico);
            }
            catch(Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Sets the controller clock from a 12-digit yyMMddHHmmss text. With "AUTO", the full local
        /// time is sent. Otherwise dados must start with ddHHmm, while year and month come from the
        /// local clock and seconds are "00".
        /// </summary>
        public bool SetClock(string dados)
        {
            var date = string.Empty;

            try
            {
                switch (dados)
                {
                    case "AUTO":
                        // Substring(2, 2) of a four-digit year keeps its last two digits, so the
                        // year 2031 is sent as "31".
                        date = DateTime.Now.Year.ToString().Substring(2, 2);
                        date += DateTime.Now.Month.ToString().PadLeft(2, '0');
                        date += DateTime.Now.Day.ToString().PadLeft(2, '0');
                        date += DateTime.Now.Hour.ToString().PadLeft(2, '0');
                        date += DateTime.Now.Minute.ToString().PadLeft(2, '0');
                        date += DateTime.Now.Second.ToString().PadLeft(2, '0');
                        break;
                    default:
                        // For example, dados "251430" in the seventh month of 2031 yields
                        // "310725143000". A dados shorter than 6 characters makes Substring throw.
                        date = DateTime.Now.Year.ToString().Substring(2, 2);
                        date += DateTime.Now.Month.ToString().PadLeft(2, '0');
                        date += dados.Substring(0, 2);
                        date += dados.Substring(2, 2);
                        date += dados.Substring(4, 2);
                        date += "00";
                        break;
                }

                // The method returns true only for ComandoProcessadoComSucesso. Every other status
                // becomes false.
                var retSetRelogioConcentrador = SetRelogioConcentrador(date);

                return retSetRelogioConcentrador == EStatusComando.ComandoProcessadoComSucesso;
            }
            catch(Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Same 12-digit clock text as SetClock, with day, hour and minute taken from bytes and
        /// year and month taken from the local clock.
        /// </summary>
        public bool SetIntClock(byte dia, byte hora, byte minuto)
        {
            var date = string.Empty;

            try
            {
                date = DateTime.Now.Year.ToString().Substring(2, 2);
                date += DateTime.Now.Month.ToString().PadLeft(2, '0');
                // PadLeft only adds digits and never trims them, so a value of 100 or more adds a
                // third digit and makes the text longer than 12.
                date += dia.ToString().PadLeft(2, '0');
                date += hora.ToString().PadLeft(2, '0');
                date += minuto.ToString().PadLeft(2, '0');
                date += "00";

                var retSetRelogioConcentrador = SetRelogioConcentrador(date);

                return retSetRelogioConcentrador ==EStatusComando.ComandoProcessadoComSucesso;          
            }
            catch(Exception e)
            {                
                throw e;
            }
        }

        /// <summary>
        /// Reads a preset from packed text: the first two characters are the nozzle and the next
        /// six are the value, passed on unchanged. For example, "03001500" sends "001500" to nozzle
        /// 3.
        /// </summary>
        public bool SetPreset(string dados)
        {
            try
            {                
                // Only the nozzle part is validated. The six value characters go to
                // SetValorAbastecimento as they are, and a dados shorter than 8 characters throws.
                if (!validar.ValidaNumero(dados.Substring(0, 2)))
                    return false;

                if (SetValorAbastecimento(int.Parse(dados.Substring(0, 2)), dados.Substring(2, 6)) == EStatusComando.ComandoProcessadoComSucesso)
                    return true;
                else
                    return false;
            }
            catch(Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Returns the text from GetVisualizacao and also stores it in the ref argument.
        /// </summary>
        public string STVisualizacao(ref string dados)
        {
            var retorno = string.Empty;

            try
            {
                retorno = GetVisualizacao();
                dados = retorno;

                return retorno;
            }
            catch(Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Takes the current fuelling, confirms its reading to the controller and copies its data
        /// into AbastVB. With no fuelling, it returns value = false and leaves the other fields
        /// unset.
        /// </summary>
        public AbastVB VBLeAbastecimento()
        {
            var abastecimento = (Abastecimento)null;
            var retorno = new AbastVB();

            try
            {               
                abastecimento = GetLeituraDeAbastecimento();
                // value stays false unless a fuelling is found, so callers can test it before
                // reading any other field.
                retorno.value = false;

                if (abastecimento != null)
                {
                    // The confirmation is sent before the fields are copied. An exception in the
                    // copying below comes after the read has already been confirmed.
                    SetConfirmacaoLeituraAbastecimento(abastecimento);
                    // This changes only the local object's status. Nothing after this line sends
                    // it anywhere.
                    abastecimento.Status = EStatusAbastecimento.ValidoApagado;

                    retorno.value = true;
                    retorno.canal = abastecimento.Bico.Canal.ToString();
                    // Date and time of day are rendered with default ToString, so their text
                    // follows the current culture.
                    retorno.data = abastecimento.DataHora.Date.ToString();
                    // EncerranteLitro is text and is parsed with the current culture, so its
                    // decimal separator must match that culture or Parse throws.
                    retorno.encerrante = double.Parse(abastecimento.Bico.EncerranteLitro);
                    retorno.hora = abastecimento.DataHora.TimeOfDay.ToString();
                    retorno.PU = abastecimento.ValorPorLitro;
                    retorno.total_dinheiro = abastecimento.ValorAbastecido;
                    retorno.total_litros = abastecimento.LitrosAbastecidos;
                    // checksum and integridade are set to true and registro to 0 without any check
                    // being made here.
                    retorno.checksum = true;
                    retorno.integridade = true;
                    retorno.registro = 0;
                    retorno.st_full = string.Empty;
                    retorno.tempo = string.Empty;
                }
                
                return retorno;
            }
            catch(Exception ex)
            {
                throw ex;
            }
        }
                
        public void VBLePPL(ref string dados)
        {
            var bicoRetorno = new Bico();
            
            try
            {
               // dados carries the nozzle number in and the unit price out. It becomes empty when
               // the input is not a number or the nozzle gives no status.
               if (validar.ValidaNumero(dados))
               {
                   bicoRetorno = GetStatusBico(int.Parse(dados));
                   // The price text comes from a default ToString, so it follows the current
                   // culture.
                   dados = bicoRetorno == null ? string.Empty : bicoRetorno.ValorPorLitro.ToString();
               }
               else
               {
                   dados = string.Empty;
               }
            }
            catch(Exception e)
            {
                throw e;
            }
        }
        
        /// <summary>
        /// Same slot rules as LeVisualizacao, filling Bico and Volumne instead of Bico and
        /// Litragem.
        /// </summary>
        public VBOnline VBLeVisualizacao()
        {
            var retGetStatusBico = new Bico();
            var bicos = new VBOnline();

            try
            {
                bicos.Bico = new string[100];
                bicos.Volumne = new double[100];

                for (var i = 0; i < 100; i++)
                {
                    retGetStatusBico = GetStatusBico(i);

                    if (retGetStatusBico == null)
                    {
                        bicos.Bico[i] = "00";
                    }
                    else
                    {
                        if (retGetStatusBico.Status == EStatusBico.Inexistente 
                        || retGetStatusBico.Status == EStatusBico.SemConfiguracao)
                        {
                            bicos.Bico[i] = "00";
                        }
                        else
                        {
                            bicos.Bico[i] = retGetStatusBico.Numero.ToString().PadLeft(2, '0');
                            bicos.Volumne[i] = retGetStatusBico.LitrosNaBomba;
                        }
                    }
                }

                return bicos;
            }
            catch (Exception e)
            {
                throw e;
            }
        }
                
        /// <summary>
        /// Unblocks a nozzle through DesbloquearBico. The ref argument comes back unchanged on
        /// success and as "00" on an invalid number or any non-success status.
        /// </summary>
        public void VBSetAutoLibera(ref string bico)
        {
            try
            {
                if (!validar.ValidaNumero(bico))
                {
                    bico = "00";
                    return;
                }

                // Every status other than success, parameter or processing errors included, is
                // reported the same way as "00".
                if (DesbloquearBico(int.Parse(bico)) != EStatusComando.ComandoProcessadoComSucesso)
                {
                    bico = "00";
                }
            }
            catch(Exception e)
            {
                throw e;
            }
        }
                
        /// <summary>
        /// Blocks a nozzle through BloquearBico, with the same "00" convention for an invalid
        /// number or a failed command.
        /// </summary>
        public void VBSetBloqueiaBico(ref string bico)
        {
            try
            {
                if (!validar.ValidaNumero(bico))
                {
                    bico = "00";
                    return;
                }

                if (BloquearBico(int.Parse(bico)) !=EStatusComando.ComandoProcessadoComSucesso)
                {
                    bico = "00";
                }
            }
            catch(Exception e)
            {                
                throw e;
            }
        }
        
        /// <summary>
        /// Sets a unit price from packed text, two nozzle digits followed by the price, and
        /// replaces dados with a reply code: "Bb" on success, "?b" on a bad parameter or bad input,
        /// "?t" on a processing error.
        /// </summary>
        public void VBSetPPL(ref string dados)
        {
            try
            {                
                var bico = "";
                var preco = "";

                // A length other than 6 overwrites dados with "?b" before the nozzle check, so the
                // check below reads "?b" instead of the caller's text.
                if (!(dados.Length == 6))
                {
                    dados = "?b";
                }

                if (validar.ValidaNumero(dados.Substring(0, 2)))
                {
                    bico = dados.Substring(0, 2);
                    // Everything after the two nozzle digits is the price. For example, "035899"
                    // gives nozzle "03" and price "5899".
                    preco = dados.Substring(2);

                    // Both "," and "." are removed, so a price like "5.899" with the length check
                    // passed is sent as digits only.
                    switch (SetPrecoBico(int.Parse(bico), preco.Replace(",", ".").Replace(".", "")))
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
                            // An unexpected status is turned into an exception instead of a reply
                            // code. The catch below rethrows it.
                            throw new Exception("Erro desconhecido");
                    }
                }
                else
                {
                    dados = "?b";
                }
            }
            catch(Exception e)
            {                
                throw e;
            }
        }

        /// <summary>
        /// Does no work and returns true for any np.
        /// </summary>
        public bool Inicializaserial(byte np)
        {
            return true;
        }

        /// <summary>
        /// Does no work and returns 0.
        /// </summary>
        public long FechaSerial()
        {            
            return 0;
        }

        /// <summary>
        /// Unblocks a nozzle and maps the result to Error. Unlike Preset, an unexpected status here
        /// gives ErroResposta rather than ErroString.
        /// </summary>
        public Error AutorizaAbast(string bico)
        {
            try
            {
                if (!validar.ValidaNumero(bico))
                    return Error.ErroCodBico;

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
            catch(Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Same conversion and status mapping as Preset, but the result goes into the ref status
        /// instead of being returned.
        /// </summary>
        public void RefPreset(string bico, double valor, ref Error status)
        {
            try
            {
              if(!validar.ValidaNumero(bico))
              {
                status = Error.ErroCodBico;
                return;
              }

              // valor.ToString("0.00") followed by removing separators sends centavos. For
              // example, 7.3 becomes "7.30" or "7,30", and both end as "730".
              switch (SetValorAbastecimento(int.Parse(bico), valor.ToString("0.00").Replace(",", ".").Replace(".", "")))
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
                throw e;
            }
        }

        #endregion

        /// <summary>
        /// Releases the device held by comunicador and then drops the reference. DisposeDevice runs
        /// first, while the field still points to the device.
        /// </summary>
        public void Dispose()
        {
            comunicador.DisposeDevice();
            comunicador = null;
        }
    }
}
