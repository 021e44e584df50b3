/*
 * Builds binary request frames for a concentrator covering environment sensors, the bicos/tanques
 * table, tank, meter and discharge readings and the Quadatix Frota settings, then exchanges them
 * and decodes the replies. Each method fills the shared ByteArray with '<', 'C', the Concentrador
 * number, a two-letter command, a length byte counting subcommand plus payload, the subcommand,
 * the payload, a GetCheck checksum and '>', then calls ComunicacaoConcentrador. A reply is used
 * only when GetCheck over BytesRecebidos equals the byte before the last and the command echo in
 * RetornoComunicacao matches. Readers return flagged or default objects on failure, writers return
 * an EStatusComando, and exceptions are rethrown with a built message.
 */
namespace Quadatix.Classes
{
    using Quadatix.Enumeracoes;
    using Quadatix.Estruturas_de_Dados;
    using Quadatix.Interfaces;
    using Operacoes;
    using Operacoes.Classes;
    using System;
    using System.Collections.Generic;
    using System.Text;

    public partial class Comunicacao : IComunicacao, IComunicacaoQuadatix
    {
        /// <summary>
        /// Asks for the sensor stored at SensorAddr with the 'b' subcommand of TK. A matching reply
        /// whose byte 8 is 'N' yields Addr 0; a failed exchange, bad checksum or mismatched echo
        /// returns the sensor as constructed, with whatever defaults EnvironmentSensor has.
        /// </summary>
        public EnvironmentSensor GetEnvironmentSensorConfig(int SensorAddr)
        {
            EnvironmentSensor sensor = new EnvironmentSensor();
            try
            {
                int index = 0;
                // Ten bytes: seven header bytes, the address, the checksum and '>'. The length
                // byte 2 counts the 'b' subcommand plus the one address byte, the rule every frame
                // in this class follows.
                ByteArray = new byte[10];
                ByteArray[index++] = Convert.ToByte('<');
                ByteArray[index++] = Convert.ToByte('C');
                ByteArray[index++] = Convert.ToByte(this.Concentrador);
                ByteArray[index++] = Convert.ToByte('T');
                ByteArray[index++] = Convert.ToByte('K');
                ByteArray[index++] = Convert.ToByte(2);
                ByteArray[index++] = Convert.ToByte('b');
                ByteArray[index++] = Convert.ToByte(SensorAddr);
                // GetCheck runs over the whole array while the checksum slot and the closing byte
                // are still zero, since a new byte array starts zeroed; every request in this
                // class builds its checksum this way.
                ByteArray[index++] = GetCheck(ByteArray);
                ByteArray[index++] = Convert.ToByte('>');
                // The request is not passed as an argument; it is left in the shared ByteArray
                // field, and on success the reply is read from BytesRecebidos and
                // RetornoComunicacao, so the frame must be complete before this call.
                if (this.ComunicacaoConcentrador("TK", 1, true, true))
                {
                    char checkCalculadoDoRetorno = System.Convert.ToChar(GetCheck(BytesRecebidos));
                    // The received checksum sits just before the final '>', so it is the byte at
                    // Count - 2.
                    char checkRetornadoDoConcentrador = System.Convert.ToChar(BytesRecebidos[BytesRecebidos.Count - 2]);
                    // Read replies carry the command echo at characters 3 and 4, the same place it
                    // sits in the request.
                    string cmd = RetornoComunicacao.Substring(3, 2);
                    // The reply must echo the 'b' subcommand and the same sensor address.
                    // Otherwise sensor keeps its defaults.
                    if (checkCalculadoDoRetorno == checkRetornadoDoConcentrador && cmd.Equals("TK") && BytesRecebidos[6] == 'b' && BytesRecebidos[7] == SensorAddr)
                    {
                        // Byte 7 is the echoed address checked above, so decoding starts there and
                        // Addr is taken back from the reply.
                        index = 7;
                        // An 'N' here marks an address with no sensor; Addr 0 is how callers can
                        // tell an empty slot from a stored one.
                        if (BytesRecebidos[8] == 'N')
                        {
                            sensor.Addr = 0;
                        }
                        else
                        {
                            sensor.Addr = BytesRecebidos[index++];
                            sensor.Canal = BytesRecebidos[index++];
                            // The serial number is big-endian over bytes 9 and 10: 0x01 then 0x2C
                            // gives 256 + 44 = 300, the same split SetEnvironmentSensorConfig
                            // writes.
                            sensor.SerialNumber = ((BytesRecebidos[index++] << 8) & 0xFF00);
                            sensor.SerialNumber += (BytesRecebidos[index++] & 0xFF);
                            // The name is a fixed 12-byte field starting at index 11, one Latin-1
                            // byte a character as SetEnvironmentSensorConfig writes it. NUL padding
                            // is removed before CleanString.
                            sensor.Name = CleanString(Encoding.GetEncoding("ISO-8859-1").GetString(BytesRecebidos.ToArray(), index, 12).Replace("\0", ""));
                        }
                    }
                }

            }
            catch(Exception ex)
            {
                string mensagemErro;
                // A message already containing 'Erro:' is rethrown unchanged so it is not wrapped
                // a second time; anything else gets a message from operacao.GetMensagemDeErro.
                // Every method in this class handles exceptions this way.
                if (ex.Message.Contains("Erro:"))
                    mensagemErro = ex.Message;
                else
                    mensagemErro = operacao.GetMensagemDeErro(ex, "Erro ao buscar as lista de sensores cadastrados", GetType().Namespace, GetType().ToString(), "GetEnvironmentSensorConfigList");

                // Only the message text goes into the new exception; the caught exception is not
                // attached as its inner exception.
                throw new Exception(mensagemErro);
            }
            return sensor;
        }
        /// <summary>
        /// Writes one sensor record with the 'B' subcommand and returns the status the concentrator
        /// reports; a failed exchange, bad checksum or wrong echo gives ErroNoProcessamento.
        /// </summary>
        public EStatusComando SetEnvironmentSensorConfig(EnvironmentSensor SensorSet)
        {
            try
            {
                int index = 0;
                // 25 bytes: seven header bytes, address, channel, two serial bytes, twelve name
                // bytes, checksum and '>'. The length byte 17 is 1 + 1 + 1 + 2 + 12.
                ByteArray = new byte[25];
                ByteArray[index++] = Convert.ToByte('<');
                ByteArray[index++] = Convert.ToByte('C');
                ByteArray[index++] = Convert.ToByte(this.Concentrador);
                ByteArray[index++] = Convert.ToByte('T');
                ByteArray[index++] = Convert.ToByte('K');
                ByteArray[index++] = Convert.ToByte(17);
                ByteArray[index++] = Convert.ToByte('B');
                // Convert.ToByte throws OverflowException for an address or channel outside 0 to
                // 255, which ends up as the wrapped exception below rather than a status.
                ByteArray[index++] = Convert.ToByte(SensorSet.Addr);
                ByteArray[index++] = Convert.ToByte(SensorSet.Canal);
                // The serial is split high byte first; each cast keeps only the low eight bits, so
                // 300 becomes 0x01 then 0x2C and any bits above 16 are dropped.
                ByteArray[index++] = (byte)(SensorSet.SerialNumber >> 8);
                ByteArray[index++] = (byte)(SensorSet.SerialNumber);
                // The name field is always 12 bytes. A shorter name leaves the remaining slots at
                // zero, which GetEnvironmentSensorConfig strips as NUL; a longer one is cut to its
                // first 12 characters.
                for (int i = 0; i < 12; i++)
                {
                    // A character above U+00FF makes Convert.ToByte throw, so only Latin-1 text
                    // can be sent.
                    if (SensorSet.Name.Length > i)
                        ByteArray[index++] = Convert.ToByte(SensorSet.Name[i]);
                    else
                        index++;
                }
                ByteArray[index++] = GetCheck(ByteArray);
                ByteArray[index++] = Convert.ToByte('>');
                // The tag passed here is SC rather than TK; the accepted reply carries the TK echo
                // at characters 6 and 7 and a status character at 8.
                if (this.ComunicacaoConcentrador("SC", 1, true, true))
                {
                    char checkCalculadoDoRetorno = System.Convert.ToChar(GetCheck(BytesRecebidos));
                    char checkRetornadoDoConcentrador = System.Convert.ToChar(BytesRecebidos[BytesRecebidos.Count - 2]);
                    // In these status replies the command echo is at characters 6 and 7, not 3 and
                    // 4 as in read replies.
                    string cmd = RetornoComunicacao.Substring(6, 2);
                    if (checkCalculadoDoRetorno == checkRetornadoDoConcentrador && cmd.Equals("TK"))
                    {
                        // GetStatusProcessamento maps the status character at position 8 to an
                        // EStatusComando.
                        return GetStatusProcessamento(RetornoComunicacao[8].ToString());
                    }
                }
                // Reached when the exchange fails or the reply does not validate; no exception is
                // raised for these cases.
                return EStatusComando.ErroNoProcessamento;

            }
            catch (Exception ex)
            {
                string mensagemErro;
                if (ex.Message.Contains("Erro:"))
                    mensagemErro = ex.Message;
                else
                    mensagemErro = operacao.GetMensagemDeErro(ex, "Erro ao cadastrar sensor", GetType().Namespace, GetType().ToString(), "SetEnvironmentSensorConfig");

                throw new Exception(mensagemErro);
            }
        }
        /// <summary>
        /// Sends the bare 'E' subcommand of TK with no payload, so the frame is nine bytes with
        /// length byte 1; the reply is checked and decoded as in SetEnvironmentSensorConfig.
        /// </summary>
        public EStatusComando SetResetSensorConfig()
        {
            try
            {
                int index = 0;
                ByteArray = new byte[9];
                ByteArray[index++] = Convert.ToByte('<');
                ByteArray[index++] = Convert.ToByte('C');
                ByteArray[index++] = Convert.ToByte(this.Concentrador);
                ByteArray[index++] = Convert.ToByte('T');
                ByteArray[index++] = Convert.ToByte('K');
                ByteArray[index++] = Convert.ToByte(1);
                ByteArray[index++] = Convert.ToByte('E');
                ByteArray[index++] = GetCheck(ByteArray);
                ByteArray[index++] = Convert.ToByte('>');
                if (this.ComunicacaoConcentrador("SC", 1, true, true))
                {
                    char checkCalculadoDoRetorno = System.Convert.ToChar(GetCheck(BytesRecebidos));
                    char checkRetornadoDoConcentrador = System.Convert.ToChar(BytesRecebidos[BytesRecebidos.Count - 2]);
                    string cmd = RetornoComunicacao.Substring(6, 2);
                    if (checkCalculadoDoRetorno == checkRetornadoDoConcentrador && cmd.Equals("TK"))
                    {
                        return GetStatusProcessamento(RetornoComunicacao[8].ToString());
                    }
                }
                return EStatusComando.ErroNoProcessamento;

            }
            catch (Exception ex)
            {
                string mensagemErro;
                if (ex.Message.Contains("Erro:"))
                    mensagemErro = ex.Message;
                else
                    mensagemErro = operacao.GetMensagemDeErro(ex, "Erro ao cadastrar sensores", GetType().Namespace, GetType().ToString(), "SetResetSensorConfig");

                throw new Exception(mensagemErro);
            }
        }
        /// <summary>
        /// Sends IM subcommand 12 and reports success only when the reply validates and its
        /// character 7 is 'O'. It does not use GetStatusProcessamento, so any other character
        /// yields ErroNoProcessamento.
        /// </summary>
        public EStatusComando GetTesteMedidores()
        {
            try
            {
                // Indexes are written directly here; nine bytes hold the header, the subcommand,
                // the checksum and '>', with length byte 1 for the subcommand alone.
                ByteArray = new byte[9];
                ByteArray[0] = Convert.ToByte('<');
                ByteArray[1] = Convert.ToByte('C');
                ByteArray[2] = Convert.ToByte(this.Concentrador);
                ByteArray[3] = Convert.ToByte('I');
                ByteArray[4] = Convert.ToByte('M');
                ByteArray[5] = Convert.ToByte(1);
                ByteArray[6] = Convert.ToByte(12);  // Comando para testar os medidores
                ByteArray[7] = GetCheck(ByteArray);
                ByteArray[8] = Convert.ToByte('>');
                if (this.ComunicacaoConcentrador("IM", 1, true, true))
                {
                    char checkCalculadoDoRetorno = System.Convert.ToChar(GetCheck(BytesRecebidos));
                    char checkRetornadoDoConcentrador = System.Convert.ToChar(BytesRecebidos[BytesRecebidos.Count - 2]);
                    string cmd = RetornoComunicacao.Substring(3, 2);
                    if (checkCalculadoDoRetorno == checkRetornadoDoConcentrador && cmd.Equals("IM"))
                    {
                        if (RetornoComunicacao.Substring(7, 1).Equals("O"))
                            return EStatusComando.ComandoProcessadoComSucesso;
                    }
                }
                return EStatusComando.ErroNoProcessamento;

            }
            catch (Exception ex)
            {
                string mensagemErro;
                if (ex.Message.Contains("Erro:"))
                    mensagemErro = ex.Message;
                else
                    mensagemErro = operacao.GetMensagemDeErro(ex, "Erro ao testar comunicação medidores", GetType().Namespace, GetType().ToString(), "GetTesteMedidores");

                throw new Exception(mensagemErro);
            }
        }
        /// <summary>
        /// Reads the 100-entry bicos/tanques table with IM subcommand 8. Reply bytes 7 to 106
        /// become the list in order, so entry i mirrors ByteArray[7 + i] in SetBicosTanques. A
        /// failed exchange or invalid reply returns an empty list instead of throwing, so Count 0
        /// means the table was not read.
        /// </summary>
        public List<int> GetBicosTanques()
        {
            List<int> lstBicosTanques = new List<int>();
            try
            {
                
                ByteArray = new byte[9];
                ByteArray[0] = Convert.ToByte('<');
                ByteArray[1] = Convert.ToByte('C');
                ByteArray[2] = Convert.ToByte(this.Concentrador);
                ByteArray[3] = Convert.ToByte('I');
                ByteArray[4] = Convert.ToByte('M');
                ByteArray[5] = Convert.ToByte(1);
                ByteArray[6] = Convert.ToByte(8);  // Comando para ler a tabela de bicos/tanques
                ByteArray[7] = GetCheck(ByteArray);
                ByteArray[8] = Convert.ToByte('>');
                if (this.ComunicacaoConcentrador("IM", 1, true, true))
                {
                    char checkCalculadoDoRetorno = System.Convert.ToChar(GetCheck(BytesRecebidos));
                    char checkRetornadoDoConcentrador = System.Convert.ToChar(BytesRecebidos[BytesRecebidos.Count - 2]);
                    string cmd = RetornoComunicacao.Substring(3, 2);
                    if (checkCalculadoDoRetorno == checkRetornadoDoConcentrador && cmd.Equals("IM"))
                    {
                        // A validated reply shorter than 107 bytes makes the index go out of
                        // range; that exception is wrapped by the catch below.
                        for (int i = 0; i < 100; i++)
                        {
                            // Each byte becomes a value from 0 to 255.
                            lstBicosTanques.Add(System.Convert.ToInt16(BytesRecebidos[7 + i]));
                        }
                    }
                }
                
                return lstBicosTanques;
            }
            catch (Exception ex)
            {
                string mensagemErro;
                if (ex.Message.Contains("Erro:"))
                    mensagemErro = ex.Message;
                else
                    mensagemErro = operacao.GetMensagemDeErro(ex, "Erro ao buscar as tabela de bicos/tanques", GetType().Namespace, GetType().ToString(), "GetBicosTanques");

                throw new Exception(mensagemErro);
            }
        }
        /// <summary>
        /// Sends the whole table with IM subcommand 7; the list must hold at least 100 entries,
        /// only the first 100 are sent, and each must fit in a byte.
        /// </summary>
        public EStatusComando SetBicosTanques(List<int> lstBicosTanques)
        {
            try
            {
                // A shorter list is rejected before any frame is built, so nothing is sent. A null
                // list throws NullReferenceException here, which the catch wraps.
                if (lstBicosTanques.Count < 100)
                    return EStatusComando.ErroDeParametro;

                // 109 bytes: seven header bytes, 100 table bytes at 7 to 106, checksum at 107 and
                // '>' at 108. The length byte 101 is the subcommand plus 100 entries.
                ByteArray = new byte[109];
                ByteArray[0] = Convert.ToByte('<');
                ByteArray[1] = Convert.ToByte('C');
                ByteArray[2] = Convert.ToByte(this.Concentrador);
                ByteArray[3] = Convert.ToByte('I');
                ByteArray[4] = Convert.ToByte('M');
                ByteArray[5] = Convert.ToByte(101);
                ByteArray[6] = Convert.ToByte(7);  // Comando Para enviar a tabela de bicos/tanques
                for (int i = 0; i < 100; i++)
                {
                    // Convert.ToByte throws OverflowException for an entry below 0 or above 255,
                    // which aborts the send and surfaces as the wrapped exception.
                    ByteArray[7 + i] = System.Convert.ToByte(lstBicosTanques[i]);
                }
                ByteArray[107] = GetCheck(ByteArray);
                ByteArray[108] = Convert.ToByte('>');
                if (this.ComunicacaoConcentrador("SC", 1, true, true))
                {

                    char checkCalculadoDoRetorno = System.Convert.ToChar(GetCheck(BytesRecebidos));
                    char checkRetornadoDoConcentrador = System.Convert.ToChar(BytesRecebidos[BytesRecebidos.Count - 2]);
                    string cmd = RetornoComunicacao.Substring(6, 2);
                    // The echo checked is IM, at characters 6 and 7 of the status reply.
                    if (checkCalculadoDoRetorno == checkRetornadoDoConcentrador && cmd.Equals("IM"))
                    {
                        return GetStatusProcessamento(RetornoComunicacao[8].ToString());
                    }
                }
                return EStatusComando.ErroNoProcessamento;
            }
            catch (Exception ex)
            {
                string mensagemErro;
                if (ex.Message.Contains("Erro:"))
                    mensagemErro = ex.Message;
                else
                    mensagemErro = operacao.GetMensagemDeErro(ex, "Erro ao enviar a tabela de bicos/tanques", GetType().Namespace, GetType().ToString(), "SetBicosTanques");

                throw new Exception(mensagemErro);
            }
        }
        /// <summary>
        /// Reads one discharge record with TK subcommand 'X', trying the exchange at most twice. A
        /// validated reply ends the loop whatever it holds: a long one is decoded field by field, a
        /// short one reports either no discharge or a read error.
        /// </summary>
        public Descarga GetDescarga()
        {
            Descarga descarga = new Descarga();
            // Starting in the error state means every early exit, including a stop through bstop,
            // returns a result marked as not read.
            descarga.ErroLeitura = true;
            try
            {
                ByteArray = new byte[9];
                ByteArray[0] = Convert.ToByte('<');
                ByteArray[1] = Convert.ToByte('C');
                ByteArray[2] = Convert.ToByte(this.Concentrador);
                ByteArray[3] = Convert.ToByte('T');
                ByteArray[4] = Convert.ToByte('K');
                ByteArray[5] = Convert.ToByte(1);
                ByteArray[6] = Convert.ToByte('X');
                ByteArray[7] = GetCheck(ByteArray);
                ByteArray[8] = Convert.ToByte('>');

                // i takes only the values 1 and 2, giving one retry; bstop is checked before each
                // attempt, so a stop request skips the retry.
                for (int i = 1; i < 3; i++)
                {
                    if (bstop)
                        break;

                    if (this.ComunicacaoConcentrador("TK", 1, true, true))
                    {
                        char checkCalculadoDoRetorno = System.Convert.ToChar(GetCheck(BytesRecebidos));
                        char checkRetornadoDoConcentrador = System.Convert.ToChar(BytesRecebidos[BytesRecebidos.Count - 2]);
                        string cmd = RetornoComunicacao.Substring(3, 2);
                        if (checkCalculadoDoRetorno == checkRetornadoDoConcentrador && cmd.Equals("TK"))
                        {
                            // The record takes 37 bytes from index 7: tank number, two six-byte
                            // dates, three 32-bit volumes, two 16-bit temperatures, the volume
                            // escoado and the duration in seconds, each multi-byte number high
                            // byte first.
                            if (BytesRecebidos.Count > 38)
                            {
                                int index = 7;
                                //ler o número do tanque
                                descarga.numero_tanque = BytesRecebidos[index++];

                                //ler a data inicial
                                short dia = System.Convert.ToInt16(operacao.BCDToInt(BytesRecebidos[index++]));
                                short mes = System.Convert.ToInt16(operacao.BCDToInt(BytesRecebidos[index++]));
                                // Each date field is one byte passed through operacao.BCDToInt;
                                // the year byte holds only an offset, to which 2000 is added.
                                short ano = System.Convert.ToInt16(operacao.BCDToInt(BytesRecebidos[index++]) + 2000);
                                short hora = System.Convert.ToInt16(operacao.BCDToInt(BytesRecebidos[index++]));
                                short minuto = System.Convert.ToInt16(operacao.BCDToInt(BytesRecebidos[index++]));
                                short segundo = System.Convert.ToInt16(operacao.BCDToInt(BytesRecebidos[index++]));
                                DateTime data;
                                // An impossible date, such as month 0 or day 31 in a 30-day month,
                                // makes the DateTime constructor throw; the catch swaps in
                                // DateTime.MinValue so one bad field does not lose the rest of the
                                // record.
                                try
                                {
                                    data = new DateTime(ano, mes, dia, hora, minuto, segundo);
                                }
                                catch
                                {
                                    data = DateTime.MinValue;
                                }
                                // Date and time are kept as separate strings formatted by the
                                // current culture; the date string still shows a midnight time
                                // because DateTime.Date is itself a DateTime.
                                descarga.data_inicio = data.Date.ToString();
                                descarga.hora_inicio = data.TimeOfDay.ToString();

                                //ler a data final
                                dia = System.Convert.ToInt16(operacao.BCDToInt(BytesRecebidos[index++]));
                                mes = System.Convert.ToInt16(operacao.BCDToInt(BytesRecebidos[index++]));
                                ano = System.Convert.ToInt16(operacao.BCDToInt(BytesRecebidos[index++]) + 2000);
                                hora = System.Convert.ToInt16(operacao.BCDToInt(BytesRecebidos[index++]));
                                minuto = System.Convert.ToInt16(operacao.BCDToInt(BytesRecebidos[index++]));
                                segundo = System.Convert.ToInt16(operacao.BCDToInt(BytesRecebidos[index++]));
                                // Same MinValue fallback as for the start date.
                                try
                                {
                                    data = new DateTime(ano, mes, dia, hora, minuto, segundo);
                                }
                                catch
                                {
                                    data = DateTime.MinValue;
                                }

                                descarga.data_fim = data.Date.ToString();
                                descarga.hora_fim = data.TimeOfDay.ToString();

                                //ler o volume da descarga
                                Int32 valor = (int)((BytesRecebidos[index++] << 24) & 0xFF000000);
                                // The four bytes are combined most significant first, so 00 00 01
                                // F4 gives 500. The first term is masked with a uint constant, so
                                // it is computed as a long and cast back to int, and a top byte of
                                // 0x80 or more gives a negative value.
                                valor += ((BytesRecebidos[index++] << 16) & 0x00FF0000);
                                valor += ((BytesRecebidos[index++] << 8) & 0x0000FF00);
                                valor += (BytesRecebidos[index++] & 0x000000FF);
                                descarga.volume_descarga = valor;

                                //ler o volume inicial
                                valor = (int)((BytesRecebidos[index++] << 24) & 0xFF000000);
                                valor += ((BytesRecebidos[index++] << 16) & 0x00FF0000);
                                valor += ((BytesRecebidos[index++] << 8) & 0x0000FF00);
                                valor += (BytesRecebidos[index++] & 0x000000FF);
                                descarga.volume_inicial = valor;

                                //ler o volume final
                                valor = (int)((BytesRecebidos[index++] << 24) & 0xFF000000);
                                valor += ((BytesRecebidos[index++] << 16) & 0x00FF0000);
                                valor += ((BytesRecebidos[index++] << 8) & 0x0000FF00);
                                valor += (BytesRecebidos[index++] & 0x000000FF);
                                descarga.volume_final = valor;

                                //ler a temperatura inicial
                                valor = ((BytesRecebidos[index++] * 256) + BytesRecebidos[index++]);
                                // 0xFFFF (65535) is passed through unscaled; any other value is in
                                // tenths, so 0x00FA = 250 is shown as 25.0 with the current
                                // culture's separator.
                                if (valor < 65535)
                                    descarga.temperatura_inic = string.Format("{0:N1}", (decimal)valor / 10);
                                else
                                    descarga.temperatura_inic = string.Format("{0:N1}", (decimal)valor);

                                //ler a temperatura final
                                valor = ((BytesRecebidos[index++] * 256) + BytesRecebidos[index++]);
                                // Same 65535 rule as the start temperature.
                                if (valor < 65535)
                                    descarga.temperatura_fim = string.Format("{0:N1}", (decimal)valor / 10);
                                else
                                    descarga.temperatura_fim = string.Format("{0:N1}", (decimal)valor);


                                //ler o campo volume escoado
                                valor = (int)((BytesRecebidos[index++] << 24) & 0xFF000000);
                                valor += ((BytesRecebidos[index++] << 16) & 0x00FF0000);
                                valor += ((BytesRecebidos[index++] << 8) & 0x0000FF00);
                                valor += (BytesRecebidos[index++] & 0x000000FF);
                                descarga.volume_escoado = valor;

                                //ler a duração em segundos
                                valor = (int)((BytesRecebidos[index++] << 24) & 0xFF000000);
                                valor += ((BytesRecebidos[index++] << 16) & 0x00FF0000);
                                valor += ((BytesRecebidos[index++] << 8) & 0x0000FF00);
                                valor += (BytesRecebidos[index++] & 0x000000FF);
                                descarga.duracao_seg = valor;

                                // Both flags are cleared only after every field above was read; an
                                // exception partway through leaves by the catch instead.
                                descarga.ErroLeitura = false;
                                descarga.SemDescargas = false;
                            }
                            else
                            {
                                // A 'Z' at index 6 in a short reply means no discharge to report,
                                // which is not a read error; any other short reply is flagged both
                                // as an error and as no discharge.
                                if (BytesRecebidos.Count > 6 && BytesRecebidos[6] == 'Z')
                                {
                                    descarga.ErroLeitura = false;
                                    descarga.SemDescargas = true;
                                }
                                else
                                {
                                    descarga.ErroLeitura = true;
                                    descarga.SemDescargas = true;
                                }
                            }
                            // Any validated reply ends the loop, so a short or 'Z' reply is not
                            // retried; only a failed exchange or a reply failing the checksum or
                            // echo test uses the second attempt.
                            break;
                        }
                    }
                }
                return descarga;
            }
            catch (Exception ex)
            {
                string mensagemErro;
                if (ex.Message.Contains("Erro:"))
                    mensagemErro = ex.Message;
                else
                    mensagemErro = operacao.GetMensagemDeErro(ex, "Erro ao buscar as leitura de descargas", GetType().Namespace, GetType().ToString(), "GetDescarga");

                throw new Exception(mensagemErro);
            }
        }
        /// <summary>
        /// Reads one tank with TK subcommand 'L', using the same two-attempt loop and bstop check
        /// as GetDescarga. A long reply is decoded as a full reading; a short one carries a status
        /// letter at index 7.
        /// </summary>
        public SMedidor GetStatusTank(int numero_tanque)
        {
            //numero do tanque
            //combustivel litros
            //combustivel milimetros
            //agua milimetros
            //temperatura combustivel
            SMedidor medidor = new SMedidor();
            // Left true when no attempt validates or the status letter is not recognised.
            medidor.ErroLeitura = true;
            try
            {
                ByteArray = new byte[10];
                ByteArray[0] = Convert.ToByte('<');
                ByteArray[1] = Convert.ToByte('C');
                ByteArray[2] = Convert.ToByte(this.Concentrador);
                ByteArray[3] = Convert.ToByte('T');
                ByteArray[4] = Convert.ToByte('K');
                ByteArray[5] = Convert.ToByte(2);
                ByteArray[6] = Convert.ToByte('L');
                ByteArray[7] = Convert.ToByte(numero_tanque);
                ByteArray[8] = GetCheck(ByteArray);
                ByteArray[9] = Convert.ToByte('>');

                for (int i = 1; i < 3; i++)
                {
                    if (bstop)
                        break;

                    if (this.ComunicacaoConcentrador("TK", 1, true, true))
                    {
                        char checkCalculadoDoRetorno = System.Convert.ToChar(GetCheck(BytesRecebidos));
                        char checkRetornadoDoConcentrador = System.Convert.ToChar(BytesRecebidos[BytesRecebidos.Count - 2]);
                        string cmd = RetornoComunicacao.Substring(3, 2);
                        if (checkCalculadoDoRetorno == checkRetornadoDoConcentrador && cmd.Equals("TK"))
                        {
                            // A full reading spans bytes 7 to 17: tank number, 32-bit litres, then
                            // three 16-bit values, each high byte first.
                            if (BytesRecebidos.Count > 11)
                            {
                                int index = 7;
                                medidor.NumeroTanque = BytesRecebidos[index++];
                                // Combined most significant first as in GetDescarga: 00 00 27 10
                                // gives 10000.
                                medidor.CombustivelLitros = (int)((BytesRecebidos[index++] << 24) & 0xFF000000);
                                medidor.CombustivelLitros += ((BytesRecebidos[index++] << 16) & 0x00FF0000);
                                medidor.CombustivelLitros += ((BytesRecebidos[index++] << 8) & 0x0000FF00);
                                medidor.CombustivelLitros += (BytesRecebidos[index++] & 0x000000FF);
                                // 16-bit values are high byte first: 0x01 then 0x2C gives 1 * 256
                                // + 44 = 300.
                                medidor.CombustivelMilimetros = ((BytesRecebidos[index++] * 256) + BytesRecebidos[index++]);
                                medidor.AguaMilimetros = ((BytesRecebidos[index++] * 256) + BytesRecebidos[index++]);
                                int temp = ((BytesRecebidos[index++] * 256) + BytesRecebidos[index++]);
                                // The 65535 marker is kept as is; any other value is in tenths, so
                                // 215 becomes 21.5.
                                if (temp < 65535)
                                    medidor.CombustivelTemperatura = ((double)temp / 10);
                                else
                                    medidor.CombustivelTemperatura = temp;
                                // Only a full reading marks the tank active.
                                medidor.TanqueAtivo = true;
                                medidor.ErroLeitura = false;
                            }
                            else
                            {
                                // 'V' sets SemComunicacao, 'T' sets SemTabela and 'I' clears
                                // TanqueAtivo; each counts as a successful read and reports the
                                // requested tank number, not one from the reply. Any other letter
                                // sets NumeroTanque to 0 and keeps ErroLeitura true.
                                if (BytesRecebidos[7] == 'V')
                                {
                                    medidor.NumeroTanque = numero_tanque;
                                    medidor.SemComunicacao = true;
                                    medidor.ErroLeitura = false;
                                }
                                else if (BytesRecebidos[7] == 'T')
                                {
                                    medidor.NumeroTanque = numero_tanque;
                                    medidor.SemTabela = true;
                                    medidor.ErroLeitura = false;
                                }
                                else if (BytesRecebidos[7] == 'I')
                                {
                                    medidor.NumeroTanque = numero_tanque;
                                    medidor.TanqueAtivo = false;
                                    medidor.ErroLeitura = false;
                                }
                                else
                                    medidor.NumeroTanque = 0;
                            }
                            // As in GetDescarga, any validated reply stops the retries.
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                string mensagemErro;
                if (ex.Message.Contains("Erro:"))
                    mensagemErro = ex.Message;
                else
                    mensagemErro = operacao.GetMensagemDeErro(ex, "Erro ao buscar as leitura de tanques", GetType().Namespace, GetType().ToString(), "GetStatusTank");

                throw new Exception(mensagemErro);
            }
            return medidor;
        }
        /// <summary>
        /// Reads one meter with IM subcommand 10 and the meter number, up to two attempts stopped
        /// early by bstop. The meter number is stored in NumeroTanque. There is no length check:
        /// every field comes from fixed offsets 7 to 20 of any validated reply.
        /// </summary>
        public SMedidor GetStatusMedidor(int NumeroMedidor)
        {
            SMedidor medidor = new SMedidor();
            medidor.ErroLeitura = true;
            try
            {
                ByteArray = new byte[10];
                ByteArray[0] = Convert.ToByte('<');
                ByteArray[1] = Convert.ToByte('C');
                ByteArray[2] = Convert.ToByte(this.Concentrador);
                ByteArray[3] = Convert.ToByte('I');
                ByteArray[4] = Convert.ToByte('M');
                ByteArray[5] = Convert.ToByte(2);
                ByteArray[6] = Convert.ToByte(10);  // Comando para ler um medidor
                ByteArray[7] = Convert.ToByte(NumeroMedidor);
                ByteArray[8] = GetCheck(ByteArray);
                ByteArray[9] = Convert.ToByte('>');
                for (int i = 1; i < 3; i++)
                {
                    if (bstop)
                        break;

                    if (this.ComunicacaoConcentrador("IM", 1, true, true))
                    {
                        char checkCalculadoDoRetorno = System.Convert.ToChar(GetCheck(BytesRecebidos));
                        char checkRetornadoDoConcentrador = System.Convert.ToChar(BytesRecebidos[BytesRecebidos.Count - 2]);
                        string cmd = RetornoComunicacao.Substring(3, 2);
                        if (checkCalculadoDoRetorno == checkRetornadoDoConcentrador && cmd.Equals("IM"))
                        {
                            medidor.NumeroTanque = NumeroMedidor;
                            // Unlike GetStatusTank, each value here is low byte first: byte 7 =
                            // 0xE8 and byte 8 = 0x03 give 3 * 256 + 232 = 1000. All values are
                            // 16-bit, so none exceeds 65535.
                            medidor.TotalLitros = ((BytesRecebidos[8] * 256) + BytesRecebidos[7]);
                            medidor.CombustivelLitros = ((BytesRecebidos[10] * 256) + BytesRecebidos[9]);
                            medidor.CombustivelMilimetros = ((BytesRecebidos[12] * 256) + BytesRecebidos[11]);
                            medidor.AguaLitros = ((BytesRecebidos[14] * 256) + BytesRecebidos[13]);
                            medidor.AguaMilimetros = ((BytesRecebidos[16] * 256) + BytesRecebidos[15]);
                            medidor.EspacoLivre = ((BytesRecebidos[18] * 256) + BytesRecebidos[17]);
                            // Same 65535 marker and tenths scaling as in GetStatusTank.
                            int temp = ((BytesRecebidos[20] * 256) + BytesRecebidos[19]);
                            if (temp < 65535)
                                medidor.CombustivelTemperatura = ((double)temp / 10);
                            else
                                medidor.CombustivelTemperatura = temp;

                            // A reply shorter than 21 bytes throws before this point and is
                            // wrapped by the catch outside the loop, so it is not retried.
                            medidor.ErroLeitura = false;
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                string mensagemErro;
                if (ex.Message.Contains("Erro:"))
                    mensagemErro = ex.Message;
                else
                    mensagemErro = operacao.GetMensagemDeErro(ex, "Erro ao buscar as tabela de tanques", GetType().Namespace, GetType().ToString(), "GetStatusMedidor");

                throw new Exception(mensagemErro);
            }
            return medidor;
        }
        /// <summary>
        /// Sends the ten fleet-control settings as one byte each. The order must match the order in
        /// which GetQuadatixFrota2 reads them back from index 7.
        /// </summary>
        public EStatusComando SetQuadatixFrota2(SQuadatixFrota2 dadosFrota)
        {
            try
            {
                // 19 bytes: seven header bytes, the ten settings at 7 to 16, checksum and '>'. The
                // length byte 11 is subcommand 9 plus ten settings.
                ByteArray = new byte[19];
                ByteArray[0] = Convert.ToByte('<');
                ByteArray[1] = Convert.ToByte('C');
                ByteArray[2] = Convert.ToByte(this.Concentrador);
                ByteArray[3] = Convert.ToByte('H');
                ByteArray[4] = Convert.ToByte('F');
                ByteArray[5] = Convert.ToByte(11);
                ByteArray[6] = Convert.ToByte(9);  // Comando Para Setar o QuadatixFrota
                // Each setting must be a number from 0 to 255; Convert.ToByte throws
                // OverflowException otherwise, which surfaces as the wrapped exception.
                ByteArray[7] = Convert.ToByte(dadosFrota.VersaoArquivoAbs);
                ByteArray[8] = Convert.ToByte(dadosFrota.LeituraTAGMot);
                ByteArray[9] = Convert.ToByte(dadosFrota.EntradaTecladoMot);
                ByteArray[10] = Convert.ToByte(dadosFrota.ValidaMot);
                ByteArray[11] = Convert.ToByte(dadosFrota.HabControleKm);
                ByteArray[12] = Convert.ToByte(dadosFrota.ModoKm);
                ByteArray[13] = Convert.ToByte(dadosFrota.TravaKmInvalido);
                ByteArray[14] = Convert.ToByte(dadosFrota.Digita2Km);
                ByteArray[15] = Convert.ToByte(dadosFrota.SalvaXLS);
                ByteArray[16] = Convert.ToByte(dadosFrota.SalvaHIR);
                ByteArray[17] = GetCheck(ByteArray);
                ByteArray[18] = Convert.ToByte('>');
                if (this.ComunicacaoConcentrador("SC", 1, true, true))
                {
                    char checkCalculadoDoRetorno = System.Convert.ToChar(GetCheck(BytesRecebidos));
                    char checkRetornadoDoConcentrador = System.Convert.ToChar(BytesRecebidos[BytesRecebidos.Count - 2]);
                    string cmd = RetornoComunicacao.Substring(6, 2);
                    // The reply is accepted only when the HF echo sits at characters 6 and 7; the
                    // status is then decoded from character 8.
                    if (checkCalculadoDoRetorno == checkRetornadoDoConcentrador && cmd.Equals("HF"))
                    {
                        return GetStatusProcessamento(RetornoComunicacao[8].ToString());
                    }
                }
                return EStatusComando.ErroNoProcessamento;
            }
            catch (Exception ex)
            {
                string mensagemErro;
                if (ex.Message.Contains("Erro:"))
                    mensagemErro = ex.Message;
                else
                    mensagemErro = operacao.GetMensagemDeErro(ex, "Erro ao enviar as configurações Quadatix Frota", GetType().Namespace, GetType().ToString(), "SetQuadatixFrota2");

                throw new Exception(mensagemErro);
            }
        }
        /// <summary>
        /// Sends the service type and port with HF subcommand 11; the reply is validated and
        /// decoded as in SetQuadatixFrota2.
        /// </summary>
        public EStatusComando SetQuadatixFrota3(SQuadatixFrota3 dadosFrota)
        {
            try
            {

                // 12 bytes: seven header bytes, the service type, two port bytes, checksum and
                // '>'; length byte 4 counts the subcommand, the type and the two port bytes.
                ByteArray = new byte[12];
                ByteArray[0] = Convert.ToByte('<');
                ByteArray[1] = Convert.ToByte('C');
                ByteArray[2] = Convert.ToByte(this.Concentrador);
                ByteArray[3] = Convert.ToByte('H');
                ByteArray[4] = Convert.ToByte('F');
                ByteArray[5] = Convert.ToByte(4);
                ByteArray[6] = Convert.ToByte(11);  // Comando Para enviar dados do servidor do Quadatix Frota
                ByteArray[7] = Convert.ToByte(dadosFrota.TipoServico);
                // The port's byte order is whatever operacao.LongTo2BytesRepresentation returns;
                // its first element goes to index 8 and its second to 9.
                byte[] b = operacao.LongTo2BytesRepresentation(dadosFrota.PortaServico);
                ByteArray[8] = b[0];
                ByteArray[9] = b[1];
                ByteArray[10] = GetCheck(ByteArray);
                ByteArray[11] = Convert.ToByte('>');
                if (this.ComunicacaoConcentrador("SC", 1, true, true))
                {

                    char checkCalculadoDoRetorno = System.Convert.ToChar(GetCheck(BytesRecebidos));
                    char checkRetornadoDoConcentrador = System.Convert.ToChar(BytesRecebidos[BytesRecebidos.Count - 2]);
                    string cmd = RetornoComunicacao.Substring(6, 2);
                    if (checkCalculadoDoRetorno == checkRetornadoDoConcentrador && cmd.Equals("HF"))
                    {
                        return GetStatusProcessamento(RetornoComunicacao[8].ToString());
                    }
                }
                return EStatusComando.ErroNoProcessamento;
            }
            catch (Exception ex)
            {
                string mensagemErro;
                if (ex.Message.Contains("Erro:"))
                    mensagemErro = ex.Message;
                else
                    mensagemErro = operacao.GetMensagemDeErro(ex, "Erro ao enviar as configurações Quadatix Frota", GetType().Namespace, GetType().ToString(), "SetQuadatixFrota3");

                throw new Exception(mensagemErro);
            }
        }
        /// <summary>
        /// Reads the ten fleet settings with HF subcommand 10 in a single attempt, with no retry
        /// and no bstop check. ErroLeitura is cleared only when the reply validates and echoes the
        /// read subcommand.
        /// </summary>
        public SQuadatixFrota2 GetQuadatixFrota2()
        {
            SQuadatixFrota2 parametros = new SQuadatixFrota2();
            parametros.ErroLeitura = true;
            try
            {
                ByteArray = new byte[9];
                ByteArray[0] = Convert.ToByte('<');
                ByteArray[1] = Convert.ToByte('C');
                ByteArray[2] = Convert.ToByte(this.Concentrador);
                ByteArray[3] = Convert.ToByte('H');
                ByteArray[4] = Convert.ToByte('F');
                ByteArray[5] = Convert.ToByte(1);
                ByteArray[6] = Convert.ToByte(10);    // Comando Para ler dados do Quadatix Frota
                ByteArray[7] = GetCheck(ByteArray);
                ByteArray[8] = Convert.ToByte('>');
                if (this.ComunicacaoConcentrador("HF", 1, true, true))
                {
                    char checkCalculadoDoRetorno = System.Convert.ToChar(GetCheck(BytesRecebidos));
                    char checkRetornadoDoConcentrador = System.Convert.ToChar(BytesRecebidos[BytesRecebidos.Count - 2]);
                    string cmd = RetornoComunicacao.Substring(3, 2);
                    if (checkCalculadoDoRetorno == checkRetornadoDoConcentrador && cmd.Equals("HF"))
                    {
                        // Index 6 must echo read subcommand 10; the write in SetQuadatixFrota2
                        // uses 9. A reply for any other subcommand is not decoded.
                        if (BytesRecebidos[6] == 10)
                        {
                            // Settings come back one byte each at 7 to 16, in the order
                            // SetQuadatixFrota2 writes them, each converted to Int16 so values
                            // stay 0 to 255.
                            parametros.VersaoArquivoAbs = System.Convert.ToInt16(BytesRecebidos[7]);
                            parametros.LeituraTAGMot = System.Convert.ToInt16(BytesRecebidos[8]);
                            parametros.EntradaTecladoMot = System.Convert.ToInt16((BytesRecebidos[9]));
                            parametros.ValidaMot = System.Convert.ToInt16(BytesRecebidos[10]);
                            parametros.HabControleKm = System.Convert.ToInt16(BytesRecebidos[11]);
                            parametros.ModoKm = System.Convert.ToInt16(BytesRecebidos[12]);
                            parametros.TravaKmInvalido = System.Convert.ToInt16(BytesRecebidos[13]);
                            parametros.Digita2Km = System.Convert.ToInt16(BytesRecebidos[14]);
                            parametros.SalvaXLS = System.Convert.ToInt16(BytesRecebidos[15]);
                            parametros.SalvaHIR = System.Convert.ToInt16(BytesRecebidos[16]);
                            parametros.ErroLeitura = false;
                        }
                    }
                }
                // Returned with ErroLeitura still true when the exchange fails or the reply does
                // not match.
                return parametros;
            }
            catch (Exception ex)
            {
                string mensagemErro;
                if (ex.Message.Contains("Erro:"))
                    mensagemErro = ex.Message;
                else
                    mensagemErro = operacao.GetMensagemDeErro(ex, "Erro ao ler as configurações Quadatix Frota", GetType().Namespace, GetType().ToString(), "GetQuadatixFrota2");

                throw new Exception(mensagemErro);
            }
        }
    }
}
