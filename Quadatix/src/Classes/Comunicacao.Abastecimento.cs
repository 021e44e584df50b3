using System;
using System.Globalization;
using Quadatix.Enumeracoes;
using Quadatix.Estruturas_de_Dados;

namespace Quadatix.Classes
{
    /// <summary>
    /// Fueling records kept in the controller's memory, in order, each at a 4-byte address.
    /// A record is '?' until read, '=' once read without erasing and '<' once erased.
    /// </summary>
    public partial class Comunicacao : Interfaces.IComunicacaoQuadatix, Interfaces.IComunicacao
    {
        #region Métodos Privados

        // A record reply carries these data bytes from index 6:
        //  0 status ('?', '=' or '<')      1-4 address (big-endian)     5 nozzle     6 channel
        //  7-12 date and time, six BCD bytes yy MM dd HH mm ss
        // 13-16 value, 8 BCD digits in centavos        17-20 litres, 8 BCD digits in ml
        // 21-24 unit price, 8 BCD digits               25 decimal places of the unit price
        // 26-30 litre total after the fueling, 10 BCD digits in ml
        // 31-46 employee, customer, vehicle and driver card codes, 4 bytes each (zero = none)
        // 47-48 duration in seconds (big-endian)
        // A PAF-ECF record (and a record read by address) adds 49-53 the litre total before the
        // fueling and 54-58 the money total, 10 BCD digits each, in ml and centavos, which the
        // fiscal software needs beside each sale. A PT record adds 49-50 the ID the fueling was
        // released with. A single 'Z' data byte means there is no record.
        private const int TamanhoDoAbastecimento = 49;

        /// <summary>
        /// Sends a record request and reads the reply. Returns null when there is no record or no
        /// valid reply in three attempts.
        /// </summary>
        private Abastecimento GetAbastecimentoDoConcentrador(string comando, byte[] dados, bool comEncerrantes, bool comID)
        {
            SetInicioDoFrame(comando, dados.Length);
            dados.CopyTo(ByteArray, 6);
            SetFimDoFrame();

            int tamanho = TamanhoDoAbastecimento + (comEncerrantes ? 10 : 0) + (comID ? 2 : 0);
            for (int i = 1; i <= 3; i++)
            {
                if (bstop) break;
                //Enviar comando
                if (ComunicacaoConcentrador(comando, 2, true, true) && VerifiqueSeRetornoEhValido(comando))
                {
                    if (BytesRecebidos[5] == 1 && RetornoComunicacao[6] == 'Z')
                        return null;

                    // A reply of another length is not a record and is asked again.
                    if (BytesRecebidos[5] == tamanho)
                        return GetAbastecimentoDoRetorno(comEncerrantes, comID);
                }
            }
            return null;
        }

        private Abastecimento GetAbastecimentoDoRetorno(bool comEncerrantes, bool comID)
        {
            Abastecimento abastecimento = new Abastecimento();
            abastecimento.Status = (EStatusAbastecimento)RetornoComunicacao[6];
            abastecimento.EnderecoBytes = BytesRecebidos.GetRange(7, 4).ToArray();
            abastecimento.Endereco = GetInteiroDoRetorno(7, 4).ToString("0000");
            abastecimento.Concentrador.ID = BytesRecebidos[2];
            abastecimento.Bico.Numero = BytesRecebidos[11];
            abastecimento.Bico.Canal = BytesRecebidos[12];
            abastecimento.DataHora = GetDataEHora(2000 + operacao.BCDToInt(BytesRecebidos[13]), operacao.BCDToInt(BytesRecebidos[14]), operacao.BCDToInt(BytesRecebidos[15]),
                                                  operacao.BCDToInt(BytesRecebidos[16]), operacao.BCDToInt(BytesRecebidos[17]), operacao.BCDToInt(BytesRecebidos[18]));

            // Amounts come as whole numbers and are scaled once, so no text is parsed: value
            // 00 00 12 34 is 12.34, litres 00 00 20 50 are 2.050 and price 00 00 45 99 with 3
            // places is 4.599.
            abastecimento.ValorAbastecido = GetNumeroBCD(19, 4) / 100.0;
            abastecimento.LitrosAbastecidos = GetNumeroBCD(23, 4) / Math.Pow(10, abastecimento.CasaDecimalLitro);
            abastecimento.CasaDecimalValorPorLitro = BytesRecebidos[31];
            abastecimento.Bico.VirgulaPU = abastecimento.CasaDecimalValorPorLitro;
            abastecimento.ValorPorLitro = GetNumeroBCD(27, 4) / Math.Pow(10, abastecimento.CasaDecimalValorPorLitro);
            abastecimento.Bico.ValorPorLitro = abastecimento.ValorPorLitro;
            abastecimento.Bico.EncerranteLitro = GetTextoDecimal(GetNumeroBCD(32, 5), abastecimento.CasaDecimalLitro);

            abastecimento.CartaoFuncionario = GetCartaoDoAbastecimento(37, ETipoCartao.Funcionario);
            abastecimento.CartaoCliente = GetCartaoDoAbastecimento(41, ETipoCartao.Cliente);
            abastecimento.CartaoVeiculo = GetCartaoDoAbastecimento(45, ETipoCartao.Veiculo);
            abastecimento.CartaoMotorista = GetCartaoDoAbastecimento(49, ETipoCartao.Motorista);
            abastecimento.TempoDeAbastecimento = (int)GetInteiroDoRetorno(53, 2);

            if (comEncerrantes)
            {
                abastecimento.Bico.EncerranteLitroInicial = GetTextoDecimal(GetNumeroBCD(55, 5), abastecimento.CasaDecimalLitro);
                abastecimento.Bico.EncerranteValor = GetTextoDecimal(GetNumeroBCD(60, 5), 2);
            }

            if (comID)
                abastecimento.ID = GetInteiroDoRetorno(55, 2).ToString();

            return abastecimento;
        }

        /// <summary>
        /// A record names each card by its code only, so the code is also the card's Endereco
        /// there. An all-zero code is no card and keeps the empty Cartao.
        /// </summary>
        private Cartao GetCartaoDoAbastecimento(int inicio, ETipoCartao tipo)
        {
            string codigo = GetCodigoDoCartao(RetornoComunicacao.Substring(inicio, 4));
            if (codigo.Equals("00000000")) return new Cartao();

            return new Cartao(tipo, codigo) { Endereco = codigo };
        }

        /// <summary>
        /// Sends a confirmation of the record's address and returns the status of its
        /// acknowledgement.
        /// </summary>
        private EStatusComando SetConfirmacaoDoAbastecimento(string comando, Abastecimento abastecimento)
        {
            SetInicioDoFrame(comando, 4);
            abastecimento.EnderecoBytes.CopyTo(ByteArray, 6);
            SetFimDoFrame();

            return AguardeConfirmacaoDoConcentrador(comando);
        }

        private EStatusConfirmacaoLeitura GetStatusConfirmacaoLeitura(EStatusComando status)
        {
            switch (status)
            {
                case EStatusComando.ComandoProcessadoComSucesso:
                    return EStatusConfirmacaoLeitura.Incrementado;
                case EStatusComando.ErroDeParametro:
                    return EStatusConfirmacaoLeitura.IDInexistente;
                default:
                    // 'r', any other character and no acknowledgement.
                    return EStatusConfirmacaoLeitura.NaoIncrementado;
            }
        }

        /// <summary>
        /// Reads the next record and confirms it with erase, as VBLeAbastecimento does. The PT
        /// read is used when the caller wants the record's ID.
        /// </summary>
        private Abastecimento LeiaEConfirmeAbastecimento(bool comID)
        {
            Abastecimento abastecimento = comID ? GetLeituraDeAbastecimentoPT() : GetLeituraDeAbastecimento(false);
            if (abastecimento != null)
                abastecimento = SetConfirmacaoLeituraAbastecimento(abastecimento);
            return abastecimento;
        }

        /// <summary>
        /// The legacy record. value is false and the rest unset when there is no record. The
        /// frame's check was verified, so integridade and checksum are true for a record.
        /// </summary>
        private abast GetAbastDoAbastecimento(Abastecimento abastecimento)
        {
            abast dados = new abast { value = false };
            if (abastecimento == null) return dados;

            dados.value = true;
            dados.total_dinheiro = abastecimento.ValorAbastecido;
            dados.total_litros = abastecimento.LitrosAbastecidos;
            dados.PU = abastecimento.ValorPorLitro;
            dados.tempo = TimeSpan.FromSeconds(abastecimento.TempoDeAbastecimento).ToString();
            dados.canal = abastecimento.Bico.Canal.ToString();
            dados.data = abastecimento.DataHora.Date.ToString();
            dados.hora = abastecimento.DataHora.TimeOfDay.ToString();
            dados.st_full = string.Empty;
            dados.registro = int.Parse(abastecimento.Endereco);
            // The total's text always has a comma, whatever the current culture.
            dados.encerrante = double.Parse(abastecimento.Bico.EncerranteLitro, new NumberFormatInfo { NumberDecimalSeparator = "," });
            dados.integridade = true;
            dados.checksum = true;
            return dados;
        }

        #endregion

        #region Métodos Públicos

        /// <summary>
        /// The next record not yet erased ('?' or '='). Reading does not move on: until it is
        /// confirmed, the same record comes back. The PAF-ECF read also carries the litre total
        /// before the fueling and the money total.
        /// </summary>
        public Abastecimento GetLeituraDeAbastecimento(bool isPAFECF = false)
        {
            try
            {
                // One data byte: 'P' asks for the PAF-ECF record, 'N' for the plain one.
                return GetAbastecimentoDoConcentrador("AB", new byte[] { Convert.ToByte(isPAFECF ? 'P' : 'N') }, isPAFECF, false);
            }
            catch (Exception ex)
            {
                string mensagem;
                if (ex.Message.Contains("Erro:"))
                    mensagem = ex.Message;
                else
                    mensagem = operacao.GetMensagemDeErro(ex, "Erro ao ler o abastecimento", GetType().Namespace, GetType().ToString(), "GetLeituraDeAbastecimento");

                throw new Exception(mensagem);
            }
        }

        public Abastecimento GetLeituraDeAbastecimentoPAFECF()
        {
            return GetLeituraDeAbastecimento(true);
        }

        /// <summary>
        /// The same record as GetLeituraDeAbastecimento, with the ID it was released with
        /// (LiberaAbasteceID) in ID.
        /// </summary>
        public Abastecimento GetLeituraDeAbastecimentoPT()
        {
            try
            {
                return GetAbastecimentoDoConcentrador("AT", new byte[0], false, true);
            }
            catch (Exception ex)
            {
                string mensagem;
                if (ex.Message.Contains("Erro:"))
                    mensagem = ex.Message;
                else
                    mensagem = operacao.GetMensagemDeErro(ex, "Erro ao ler o abastecimento PT", GetType().Namespace, GetType().ToString(), "GetLeituraDeAbastecimentoPT");

                throw new Exception(mensagem);
            }
        }

        /// <summary>
        /// Confirms the record at EnderecoBytes and erases it, so the next read gives the next
        /// record. StatusConfirmacaoLeitura holds the answer ('p' IDInexistente for an unknown
        /// address, 'r' NaoIncrementado for one already erased or no answer).
        /// </summary>
        public Abastecimento SetConfirmacaoLeituraAbastecimento(Abastecimento abastecimento)
        {
            try
            {
                abastecimento.StatusConfirmacaoLeitura = GetStatusConfirmacaoLeitura(SetConfirmacaoDoAbastecimento("CA", abastecimento));
                if (abastecimento.StatusConfirmacaoLeitura == EStatusConfirmacaoLeitura.Incrementado)
                    abastecimento.Status = EStatusAbastecimento.ValidoApagado;

                return abastecimento;
            }
            catch (Exception ex)
            {
                string mensagem;
                if (ex.Message.Contains("Erro:"))
                    mensagem = ex.Message;
                else
                    mensagem = operacao.GetMensagemDeErro(ex, "Erro ao confirmar a leitura do abastecimento", GetType().Namespace, GetType().ToString(), "SetConfirmacaoLeituraAbastecimento");

                throw new Exception(mensagem);
            }
        }

        /// <summary>
        /// The next record not yet read ('?'). Records confirmed without erasing ('=') are
        /// skipped here but still come back from GetLeituraDeAbastecimento.
        /// </summary>
        public Abastecimento GetLeituraDeAbastecimentoSemApagar()
        {
            try
            {
                return GetAbastecimentoDoConcentrador("AS", new byte[0], false, false);
            }
            catch (Exception ex)
            {
                string mensagem;
                if (ex.Message.Contains("Erro:"))
                    mensagem = ex.Message;
                else
                    mensagem = operacao.GetMensagemDeErro(ex, "Erro ao ler o abastecimento sem apagar", GetType().Namespace, GetType().ToString(), "GetLeituraDeAbastecimentoSemApagar");

                throw new Exception(mensagem);
            }
        }

        /// <summary>
        /// Marks the record at EnderecoBytes as read ('=') and keeps it in memory.
        /// </summary>
        public Abastecimento SetConfirmacaoLeituraAbastecimentoSemApagar(Abastecimento abastecimento)
        {
            try
            {
                abastecimento.StatusConfirmacaoLeitura = GetStatusConfirmacaoLeitura(SetConfirmacaoDoAbastecimento("CN", abastecimento));
                if (abastecimento.StatusConfirmacaoLeitura == EStatusConfirmacaoLeitura.Incrementado)
                    abastecimento.Status = EStatusAbastecimento.ValidoLidoNaoApagado;

                return abastecimento;
            }
            catch (Exception ex)
            {
                string mensagem;
                if (ex.Message.Contains("Erro:"))
                    mensagem = ex.Message;
                else
                    mensagem = operacao.GetMensagemDeErro(ex, "Erro ao confirmar a leitura do abastecimento sem apagar", GetType().Namespace, GetType().ToString(), "SetConfirmacaoLeituraAbastecimentoSemApagar");

                throw new Exception(mensagem);
            }
        }

        /// <summary>
        /// Erases every record in the controller's memory.
        /// </summary>
        public bool ApagarAbastecimentos()
        {
            try
            {
                string comando = "AA";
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
                    mensagem = operacao.GetMensagemDeErro(ex, "Erro ao apagar os abastecimentos", GetType().Namespace, GetType().ToString(), "ApagarAbastecimentos");

                throw new Exception(mensagem);
            }
        }

        /// <summary>
        /// Address of the first record not yet erased, as text ("0001"). Empty when every record
        /// is erased; null when no valid reply came.
        /// </summary>
        public string GetPrimeiroAbastecimentoNaoApagadoParaEnvio()
        {
            try
            {
                string comando = "AN";
                SetInicioDoFrame(comando, 0);
                SetFimDoFrame();

                for (int i = 1; i <= 3; i++)
                {
                    if (bstop) break;
                    //Enviar comando
                    if (ComunicacaoConcentrador(comando, 2, true, true) && VerifiqueSeRetornoEhValido(comando))
                    {
                        // Four address bytes, or a single 'Z' when there is none.
                        if (BytesRecebidos[5] == 4)
                            return GetInteiroDoRetorno(6, 4).ToString("0000");
                        if (BytesRecebidos[5] == 1 && RetornoComunicacao[6] == 'Z')
                            return string.Empty;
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
                    mensagem = operacao.GetMensagemDeErro(ex, "Erro ao buscar o primeiro abastecimento não apagado", GetType().Namespace, GetType().ToString(), "GetPrimeiroAbastecimentoNaoApagadoParaEnvio");

                throw new Exception(mensagem);
            }
        }

        /// <summary>
        /// The record stored at an address ("0001"), whatever its status, with the totals of the
        /// PAF-ECF record. null when the address holds no record. A non-numeric address throws.
        /// </summary>
        public Abastecimento GetMemoriaDeAbastecimentos(string enderecoAbastecimento)
        {
            try
            {
                return GetAbastecimentoDoConcentrador("AM", operacao.LongTo4BytesRepresentation(long.Parse(enderecoAbastecimento)), true, false);
            }
            catch (Exception ex)
            {
                string mensagem;
                if (ex.Message.Contains("Erro:"))
                    mensagem = ex.Message;
                else
                    mensagem = operacao.GetMensagemDeErro(ex, "Erro ao ler a memória de abastecimentos", GetType().Namespace, GetType().ToString(), "GetMemoriaDeAbastecimentos");

                throw new Exception(mensagem);
            }
        }

        #endregion

        #region Métodos MFX

        /// <summary>
        /// Reads the next record and confirms it with erase, as VBLeAbastecimento does.
        /// </summary>
        public abast LeAbastecimento()
        {
            return GetAbastDoAbastecimento(LeiaEConfirmeAbastecimento(false));
        }

        /// <summary>
        /// Reads the next record and leaves it fixed in memory: nothing is confirmed, so the next
        /// call gives the same record until another call confirms it.
        /// </summary>
        public abast LeAbFix()
        {
            return GetAbastDoAbastecimento(GetLeituraDeAbastecimento(false));
        }

        /// <summary>
        /// The record at address NumReg, whatever its status. Nothing is confirmed.
        /// </summary>
        public abast LeRegistro(int NumReg)
        {
            return GetAbastDoAbastecimento(GetMemoriaDeAbastecimentos(NumReg.ToString()));
        }

        /// <summary>
        /// LeAbastecimento with every field as text.
        /// </summary>
        public void CobLeStructSt(ref Abast2 dados)
        {
            abast registro = GetAbastDoAbastecimento(LeiaEConfirmeAbastecimento(false));
            dados = new Abast2();
            dados.value = registro.value.ToString();
            dados.total_dinheiro = registro.total_dinheiro.ToString();
            dados.total_litros = registro.total_litros.ToString();
            dados.PU = registro.PU.ToString();
            dados.tempo = registro.tempo;
            dados.canal = registro.canal;
            dados.data = registro.data;
            dados.hora = registro.hora;
            dados.st_full = registro.st_full;
            dados.registro = registro.registro.ToString();
            dados.encerrante = registro.encerrante.ToString();
            dados.integridade = registro.integridade.ToString();
            dados.checksum = registro.checksum.ToString();
        }

        /// <summary>
        /// LeAbastecimento with every field as text and the record's ID, read by the PT read.
        /// </summary>
        public void CobLeStructIDSt(ref Abast3 dados)
        {
            Abastecimento abastecimento = LeiaEConfirmeAbastecimento(true);
            abast registro = GetAbastDoAbastecimento(abastecimento);
            dados = new Abast3();
            dados.value = registro.value.ToString();
            dados.total_dinheiro = registro.total_dinheiro.ToString();
            dados.total_litros = registro.total_litros.ToString();
            dados.PU = registro.PU.ToString();
            dados.tempo = registro.tempo;
            dados.canal = registro.canal;
            dados.data = registro.data;
            dados.hora = registro.hora;
            dados.st_full = registro.st_full;
            dados.registro = registro.registro.ToString();
            dados.encerrante = registro.encerrante.ToString();
            dados.id = abastecimento == null ? null : abastecimento.ID;
            dados.integridade = registro.integridade.ToString();
            dados.checksum = registro.checksum.ToString();
        }

        #endregion
    }
}
