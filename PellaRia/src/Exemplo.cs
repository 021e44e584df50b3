/*
 * Wraps one Comunicacao instance and exposes one public method per controller command. Most
 * methods pass either fixed sample arguments or the caller's values straight through, and any
 * exception reaches the caller. The SetComunicacao methods write connection settings with
 * SetConfiguracoesNoRegistro and then replace the instance, so every call made afterwards goes
 * through the new object. The firmware methods share that instance and run as a sequence.
 * StartGravacaoFirmwareTest sends the file size, SendPacoteFirmwareTest sends the file in 200-byte
 * buffers over a port it opens and closes itself, StopGravacaoFirmwareTest ends the transfer, and
 * ExecuteFirmwareTest polls until the new firmware starts or reports an error.
 */
using Quadatix.Classes;
using Quadatix.Enumeracoes;
using Operacoes.Classes;
using System;
using Quadatix.Estruturas_de_Dados;
using System.IO;

namespace PellaRia
{
    /// <summary>
    /// Every command goes through the quadatixDll field. A method called after one of the
    /// SetComunicacao methods therefore talks to the replacement instance, not to the one the
    /// constructor built.
    /// </summary>
    public class Exemplo
    {
        /// <summary>
        /// Reassigned by each SetComunicacao method. Every instance this class creates, including
        /// the one from the constructor, has PAF_ECF_COMM set to true.
        /// </summary>
        private Comunicacao quadatixDll;

        /// <summary>
        /// Builds the instance and turns on PAF_ECF_COMM before any other method can use it. No
        /// port is opened here; only SendPacoteFirmwareTest opens and closes one explicitly.
        /// </summary>
        public Exemplo()
        {
            quadatixDll = new Comunicacao();
            quadatixDll.PAF_ECF_COMM = true;
        }

        /// <summary>
        /// nomePortaCom is stored without any check, so an empty or null name goes into the
        /// settings as is.
        /// </summary>
        public void SetComunicacaoSerial(string nomePortaCom)
        {
            try
            {
                // The settings array always has nine slots, in the layout shown above the USB and
                // TCP methods. For serial, only slot 0 holds a value, the port name, and the other
                // eight are empty strings.
                quadatixDll.SetConfiguracoesNoRegistro(ETipoComunicacao.Serial, new string[] { nomePortaCom, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty,string.Empty });
                // A new Comunicacao is created after the settings are written, so later calls go
                // through an instance built after the change, with PAF_ECF_COMM set as in the
                // constructor.
                quadatixDll = new Comunicacao { PAF_ECF_COMM = true };
            }
            catch (Exception)
            {
                throw;
            }
        }

        //                   0     1      2     3  4   5   6  7  8
        public void SetComunicacaoUSB()
        {
            try
            {
                // USB takes no parameters, so all nine slots are empty strings. The array keeps
                // the same nine-slot length as the serial and TCP versions.
                quadatixDll.SetConfiguracoesNoRegistro(ETipoComunicacao.USB, new string[] { string.Empty, string.Empty, string.Empty,
                                                                                        string.Empty, string.Empty, string.Empty,
                                                                                        string.Empty, string.Empty, string.Empty });
                quadatixDll = new Comunicacao { PAF_ECF_COMM = true };
            }
            catch (Exception)
            {
                throw;
            }
        }

        //                    0     1     2     3                4              5          6       7        8
        public void SetComunicacaoTCP(string ip, string porta, string mascara, string dns, string gateway, bool dhcp)
        {
            try
            {
                // Slots 0 to 2 stay empty. ip, porta, mascara, dns and gateway fill slots 3 to 7,
                // and slot 8 holds dhcp as text: "1" for true and "0" for false. For example, dhcp
                // false with port "3001" gives slot 4 "3001" and slot 8 "0".
                quadatixDll.SetConfiguracoesNoRegistro(ETipoComunicacao.TCPIP, new string[] { string.Empty, string.Empty , string.Empty,
                                                                                        ip, porta, mascara, dns, gateway,
                                                                                       (dhcp ? "1" : "0") });
                quadatixDll = new Comunicacao { PAF_ECF_COMM = true };
            }
            catch (Exception)
            {
                throw;
            }
        }

        public void SetNumeroSerieConcentradorTest()
        {
            try
            {
                // The serial number is sent as the fixed string "1234", not as a number.
                quadatixDll.SetNumeroSerieConcentrador("1234");
            }
            catch (Exception)
            {
                throw;
            }
        }

        public void SetIDConcentradorTest()
        {
            try
            {
                // Sets the controller ID to the fixed integer 1.
                quadatixDll.SetIDConcentrador(1);
            }
            catch (Exception)
            {
                throw;
            }
        }

        public Concentrador GetVersaoConcentradorTest()
        {
            try
            {
                // Returns the Concentrador object from GetVersaoConcentrador unchanged.
                return quadatixDll.GetVersaoConcentrador();
            }
            catch (Exception)
            {
                throw;
            }
        }

        public Bico GetStatusBico(int numBico)
        {
            try
            {
                // numBico is passed through with no range check. The Bico object comes straight
                // from Comunicacao.
                return quadatixDll.GetStatusBico(numBico);
            }
            catch (Exception)
            {
                throw;
            }
        }

        public string GetStatusTodosBicos()
        {
            try
            {
                // Returns the string from LeStatusTodosBicos as is. Unlike GetStatusBico, no Bico
                // object is built for each nozzle.
                return quadatixDll.LeStatusTodosBicos();
            }
            catch (Exception)
            {
                throw;
            }
        }

        public Abastecimento GetAbsPAFECF()
        {
            try
            {
                // Returns the Abastecimento from the PAF-ECF read variant unchanged. Its non-PAF
                // counterpart is called in GetLeituraDeAbastecimentoTest.
                return quadatixDll.GetLeituraDeAbastecimentoPAFECF();
            }
            catch (Exception)
            {
                throw;
            }
        }

        public void SetRelogioConcentradorTest()
        {
            try
            {

                // The clock is sent as a 12-character string yyMMddHHmmss, and every field is
                // zero-padded to two digits. For example, hour 7 and minute 5 become "07" and
                // "05". Substring(2, 2) keeps the last two digits of a four-digit year. Every
                // field comes from the one instant read here.
                DateTime agora = DateTime.Now;
                string dataHoraAtual = agora.Year.ToString().Substring(2, 2);
                dataHoraAtual += agora.Month.ToString().PadLeft(2, '0');
                dataHoraAtual += agora.Day.ToString().PadLeft(2, '0');
                dataHoraAtual += agora.Hour.ToString().PadLeft(2, '0');
                dataHoraAtual += agora.Minute.ToString().PadLeft(2, '0');
                dataHoraAtual += agora.Second.ToString().PadLeft(2, '0');
                
                // The string comes from local time through DateTime.Now and carries no century or
                // time zone. GetRelogioConcentradorTest reads the clock back.
                quadatixDll.SetRelogioConcentrador(dataHoraAtual);

            }
            catch (Exception)
            {
                throw;
            }
        }

        public DateTime GetRelogioConcentradorTest()
        {
            try
            {
                // Returns the controller clock as a DateTime. It pairs with
                // SetRelogioConcentradorTest, which sends the yyMMddHHmmss string.
                return quadatixDll.GetRelogioConcentrador();
            }
            catch (Exception)
            {
                throw;
            }
        }

        public void SetConfiguracaoBicoTest()
        {
            try
            {
                // Builds a sample configuration for Numero 1, sets each field explicitly and sends
                // it with one SetConfiguracaoBico call. GetConfiguracaoBicoTest reads the same
                // Numero back.
                Bico bico = new Bico();
                bico.Numero = 1;
                bico.Slot = 0;
                bico.Canal = 0;
                // Convert.ToChar turns the integer 0xA2 into the char with that code, so Modelo
                // holds one character and not a digit string.
                bico.Modelo = Convert.ToChar(0xA2);
                bico.Modo = 'A';
                bico.VirgulaPU = 3;
                bico.EnderecoLogico = 1;
                bico.PosicaoFisica = 1;
                bico.PosicaoLogica = 0;
                bico.Template = "Gilbarco_Legacy_1";


                quadatixDll.SetConfiguracaoBico(bico);

            }
            catch (Exception)
            {
                throw;
            }
        }

        public void GetConfiguracaoBicoTest()
        {
            try
            {
                // Reads the configuration of Numero 1, the one SetConfiguracaoBicoTest writes.
                quadatixDll.GetConfiguracaoBico(1);
            }
            catch (Exception)
            {
                throw;
            }
        }

        public void GetStatusBicoTest()
        {
            try
            {
                // Fixed to Numero 1, unlike the public GetStatusBico, which takes the number from
                // the caller.
                quadatixDll.GetStatusBico(1);
            }
            catch (Exception)
            {
                throw;
            }
        }

        public void GetLeituraDeAbastecimentoTest()
        {
            try
            {
                // Passes false as the single argument. The SemApagar methods further down are
                // separate calls, not this one with a different flag.
                quadatixDll.GetLeituraDeAbastecimento(false);
            }
            catch (Exception)
            {
                throw;
            }
        }

        public void SetConfirmacaoLeituraAbastecimentoTest()
        {
            try
            {
                // Endereco and EnderecoBytes describe the same value, 11458. One field holds the
                // decimal text and the other holds the result of LongTo4BytesRepresentation, so
                // both must change together if the sample position changes.
                Operacao op = new Operacao();
                Abastecimento abastecimento = new Abastecimento();
                abastecimento.Endereco = "11458";
                abastecimento.EnderecoBytes = op.LongTo4BytesRepresentation(11458);

                // The Abastecimento returned by the confirmation replaces the local object built
                // above.
                abastecimento = quadatixDll.SetConfirmacaoLeituraAbastecimento(abastecimento);
            }
            catch (Exception)
            {
                throw;
            }
        }

        public void GetLeituraDeAbastecimentoSemApagarTest()
        {
            try
            {
                // The read counterpart of SetConfirmacaoLeituraAbastecimentoSemApagarTest, just
                // below.
                quadatixDll.GetLeituraDeAbastecimentoSemApagar();
            }
            catch (Exception)
            {
                throw;
            }
        }

        public void SetConfirmacaoLeituraAbastecimentoSemApagarTest()
        {
            try
            {
                Operacao op = new Operacao();
                Abastecimento abastecimento = new Abastecimento();
                // Same pattern as the confirmation above, with 2752 as both the decimal text and
                // the 4-byte form, sent to the SemApagar variant instead.
                abastecimento.Endereco = "2752";
                abastecimento.EnderecoBytes = op.LongTo4BytesRepresentation(2752);
                
                abastecimento = quadatixDll.SetConfirmacaoLeituraAbastecimentoSemApagar(abastecimento);
            }
            catch (Exception)
            {
                throw;
            }
        }

        public void GetPrimeiroAbastecimentoNaoApagadoParaEnvioTest()
        {
            try
            {
                // Takes no arguments, so which record comes back is chosen entirely by Comunicacao
                // and the controller.
                quadatixDll.GetPrimeiroAbastecimentoNaoApagadoParaEnvio();
            }
            catch (Exception)
            {
                throw;
            }
        }

        public void GetMemoriaDeAbastecimentosTest()
        {
            try
            {
                // The address is passed as the zero-padded four-character string "0001", not as an
                // integer.
                string endereco = "0001";
                quadatixDll.GetMemoriaDeAbastecimentos(endereco);
            }
            catch (Exception)
            {
                throw;
            }
        }

        public void GetEncerrantesBicoTest()
        {
            try
            {
                // Reads the encerrantes for Numero 1, the one configured in
                // SetConfiguracaoBicoTest.
                quadatixDll.GetEncerrantesBico(1);
            }
            catch (Exception)
            {
                throw;
            }
        }

        public void GetPrecoDoBicoTest()
        {
            try
            {
                // Reads the price of Numero 1. SetPrecoBicoTest writes that price.
                quadatixDll.GetPrecoDoBico(1);
            }
            catch (Exception)
            {
                throw;
            }
        }

        public void SetPrecoBicoTest()
        {
            try
            {
                // The price goes as the digit string "2599", with no decimal separator in the
                // text.
                quadatixDll.SetPrecoBico(1, "2599");
            }
            catch (Exception)
            {
                throw;
            }
        }

        public void DesbloquearBicoTest()
        {
            try
            {
                // DesbloquearBicoTest and BloquearBicoTest both act on Numero 1, so running them
                // in either order leaves that nozzle in the state of the last call.
                quadatixDll.DesbloquearBico(1);
            }
            catch (Exception)
            {
                throw;
            }
        }

        public void BloquearBicoTest()
        {
            try
            {
                quadatixDll.BloquearBico(1);
            }
            catch (Exception)
            {
                throw;
            }
        }

        public void SetValorAbastecimentoTest()
        {
            try
            {
                // The value goes as the string "5000", with no separator, for Numero 1.
                quadatixDll.SetValorAbastecimento(1, "5000");
            }
            catch (Exception)
            {
                throw;
            }
        }

        public void SetLitrosAbastecimentoTest()
        {
            try
            {
                // The litres go as the string "20" for Numero 1. This mirrors
                // SetValorAbastecimentoTest, which passes a value instead.
                quadatixDll.SetLitrosAbastecimento(1, "20");
            }
            catch (Exception)
            {
                throw;
            }
        }

        public void SetCadastroDeCartaoTest()
        {
            try
            {
                // Registers card "14121634" with type Cliente. GetCadastroDeCartaoTest reads it
                // back by the same number.
                quadatixDll.SetCadastroDeCartao(ETipoCartao.Cliente, "14121634");
            }
            catch (Exception)
            {
                throw;
            }
        }

        public void GetCadastroDeCartaoTest()
        {
            try
            {
                // The argument order picks the overload: here the card number comes first and the
                // type second. GetCadastroDeCartaoPorEnderecoTest uses type first and the address
                // "1" second.
                quadatixDll.GetCadastroDeCartao("14121634", ETipoCartao.Cliente);
            }
            catch (Exception)
            {
                throw;
            }
        }

        public void GetCadastroDeCartaoPorEnderecoTest()
        {
            try
            {
                // Type first, then the address as the string "1". This is the address-based
                // overload, not a lookup by card number.
                quadatixDll.GetCadastroDeCartao(ETipoCartao.Cliente, "1");
            }
            catch (Exception)
            {
                throw;
            }
        }

        public void DeletaRegistroDeCartaoTest()
        {
            try
            {
                // Number first, then type, to delete one card by its number.
                quadatixDll.DeletaRegistroDeCartao("04121634", ETipoCartao.Cliente);
            }
            catch (Exception)
            {
                throw;
            }
        }

        public void DeletaRegistroDeCartaoPorEnderecoTest()
        {
            try
            {
                // Type first, then the address string "1", to delete the record at that address.
                quadatixDll.DeletaRegistroDeCartao(ETipoCartao.Cliente, "1");
            }
            catch (Exception)
            {
                throw;
            }
        }

        public void DeletaRegistroDeCartaoPorTipoTest()
        {
            try
            {
                // The overload with the type alone acts on Cliente as a whole, with no number or
                // address.
                quadatixDll.DeletaRegistroDeCartao(ETipoCartao.Cliente);
            }
            catch (Exception)
            {
                throw;
            }
        }

        public void SetConfiguracoesNoRegistroTest()
        {
            try
            {
                // Passes a one-element array, unlike the nine-slot arrays built by the
                // SetComunicacao methods. It also leaves quadatixDll as it is, with no new
                // instance created afterwards.
                quadatixDll.SetConfiguracoesNoRegistro(ETipoComunicacao.Serial, new string[] { "COM1" });
            }
            catch (Exception)
            {
                throw;
            }
        }

        public void ApagarConfiguracaoTest()
        {
            try
            {
                // Takes no arguments. Whatever Comunicacao stores as configuration is what gets
                // erased.
                quadatixDll.ApagarConfiguracao();
            }
            catch (Exception)
            {
                throw;
            }
        }

        public EStatusDaComunicacaoConcentrador TestarComunicacaoTest()
        {
            try
            {
                // Returns the status enum directly, so callers can branch on the communication
                // state without catching an exception.
                return quadatixDll.TestarComunicacao();
            }
            catch (Exception)
            {
                throw;
            }
        }

        public void ApagarAbastecimentosTest()
        {
            try
            {
                // Takes no arguments, so it is not limited to one nozzle or address.
                quadatixDll.ApagarAbastecimentos();
            }
            catch (Exception)
            {
                throw;
            }
        }

        public void SetConfiguracaoLanTest()
        {
            try
            {
                // Builds a static LAN setup: DHCP is false, and address, port, gateway, DNS and
                // mask are all strings inside one SConfiguracaoTCPIP sent in a single call.
                SConfiguracaoTCPIP configuracao = new SConfiguracaoTCPIP();
                configuracao.EnderecoIP = "10.1.1.200";
                configuracao.Porta = "3001";
                configuracao.Gateway = "10.1.1.1";
                configuracao.DNS = "10.1.1.1";
                configuracao.Mascara = "255.255.255.0";
                configuracao.DHCP = false;

                quadatixDll.SetConfiguracaoLan(configuracao);
            }
            catch (Exception)
            {
                throw;
            }
        }

        public void GetConfiguracaoLanTest()
        {
            try
            {
                // Reads the LAN settings that SetConfiguracaoLanTest writes.
                quadatixDll.GetConfiguracaoLan();
            }
            catch (Exception)
            {
                throw;
            }
        }

        public void SetConfiguracaoServidorSMTPTest()
        {
            try
            {
                // Only Endereco and Porta are set. Porta is the string "587", not a number.
                SConfiguracaoEmail config = new SConfiguracaoEmail();
                config.Endereco = "smtp.exemplo.example";
                config.Porta = "587";

                quadatixDll.SetConfiguracaoServidorSMTP(config);
            }
            catch (Exception)
            {
                throw;
            }
        }

        public SConfiguracaoEmail GetConfiguracaoServidorSMTPTest()
        {
            try
            {
                SConfiguracaoEmail config = new SConfiguracaoEmail();
                config.Endereco = "smtp.exemplo.example";
                config.Porta = "587";
                // config is reassigned from GetConfiguracaoServidorSMTP2, and that object is what
                // this method returns.
                config = quadatixDll.GetConfiguracaoServidorSMTP2();

                return config;
            }
            catch (Exception)
            {
                throw;
            }
        }

        public void SetConfiguracaoUsuarioSMTPTest()
        {
            try
            {
                // The user settings are set on a local SConfiguracaoEmail: Usuario, Senha,
                // Autenticacao true and IdentificacaoPosto.
                SConfiguracaoEmail config = new SConfiguracaoEmail();
                config.Usuario = "usuario@exemplo.example";
                config.Senha = "teste";
                config.Autenticacao = true;
                config.IdentificacaoPosto = "Teste Posto";
            }
            catch (Exception)
            {
                throw;
            }
        }

        public void GetConfiguracaoUsuarioSMTPTest()
        {
            try
            {
                SConfiguracaoEmail config = new SConfiguracaoEmail();
                config.Usuario = "usuario@exemplo.example";
                config.Senha = "teste";
                config.Autenticacao = true;
                config.IdentificacaoPosto = "Teste Posto";
                // config is passed by ref, so GetConfiguracaoServidorSMTP may assign a new value
                // to this local variable.
                quadatixDll.GetConfiguracaoServidorSMTP(ref config);
            }
            catch (Exception)
            {
                throw;
            }
        }

        public void SetDestinatarioSMTPTest()
        {
            try
            {
                // The recipient key is Codigo 1 with Tipo 'P'. GetDestinatarioSMTPTest looks it up
                // with that same pair.
                SDestinatarioSMTP destinatario = new SDestinatarioSMTP();
                destinatario.Codigo = 1;
                destinatario.Email = "destinatario@exemplo.example";
                destinatario.Tipo = 'P';
                quadatixDll.SetDestinatarioSMTP(destinatario);
            }
            catch (Exception)
            {
                throw;
            }
        }

        public void GetDestinatarioSMTPTest()
        {
            try
            {
                // Codigo and Tipo are passed separately here, matching the values
                // SetDestinatarioSMTPTest put in the struct.
                quadatixDll.GetDestinatarioSMTP(1, 'P');
            }
            catch (Exception)
            {
                throw;
            }
        }

        public void SetTipoCombustivelTest()
        {
            // Unlike most methods here there is no try/catch, but exceptions still reach the
            // caller the same way because the other catch blocks only rethrow.
            SCombustivel comb = new SCombustivel();
            comb.Codigo = 1;
            comb.Descricao = "Gasolina Comum";

            quadatixDll.SetTipoCombustivel(comb);
        }

        public void GetTipoCombustivelTest()
        {
            // Reads Codigo 1, the fuel type SetTipoCombustivelTest writes.
            SCombustivel comb = quadatixDll.GetTipoCombustivel(1);
        }

        public Error Preset(string bico, double valor)
        {
            // bico is a string here, while the other nozzle calls take an int. The method returns
            // the Error from Preset instead of throwing on its own.
            return quadatixDll.Preset(bico, valor);
        }

        public void SetHorarioEnvioTotaisTest()
        {
            // Entry Codigo 1 is set to 10:12, with Hora and Minuto stored as separate numbers.
            SHorarioEnvioTotais hora = new SHorarioEnvioTotais();
            hora.Codigo = 1;
            hora.Hora = 10;
            hora.Minuto = 12;
            quadatixDll.SetHorarioEnvioTotais(hora);
        }

        public void GetHorarioEnvioTotaisTest()
        {
            // Reads entry Codigo 1, the one SetHorarioEnvioTotaisTest writes.
            quadatixDll.GetHorarioEnvioTotais(1);
        }

        public void GetArquivoCartoesTest()
        {
            try
            {
                // Asks for the card file of type Cliente only.
                quadatixDll.GetArquivoCartoes(ETipoCartao.Cliente);
            }
            catch (Exception)
            {
                throw;
            }
        }

        public void SetConfiguracaoBicoComLeitorTest()
        {
            try
            {
                // Same values as SetConfiguracaoBicoTest except Numero 2 and an attached
                // LeitorDeCartao. It goes through the ComLeitor call, so the reader data is sent
                // with the nozzle.
                Bico bico = new Bico();
                bico.Numero = 2;
                bico.Slot = 0;
                bico.Canal = 0;
                bico.Modelo = Convert.ToChar(0xA2);
                bico.Modo = 'A';
                bico.VirgulaPU = 3;
                bico.EnderecoLogico = 1;
                bico.PosicaoFisica = 1;
                bico.PosicaoLogica = 0;
                bico.Template = "Gilbarco_Legacy_1";
                bico.LeitorDeCartao = new LeitorDeCartao();
                // IDCPU and PortaCPU must be set after LeitorDeCartao is created, or these
                // assignments would run on a null reference.
                bico.LeitorDeCartao.IDCPU = 1;
                bico.LeitorDeCartao.PortaCPU = 1;

                quadatixDll.SetConfiguracaoBicoComLeitor(bico);

            }
            catch (Exception)
            {
                throw;
            }
        }

        public void GetConfiguracaoBicoComLeitorTest()
        {
            try
            {
                // Reads Numero 2, the nozzle configured with a reader just above.
                quadatixDll.GetConfiguracaoBicoComLeitor(2);
            }
            catch (Exception)
            {
                throw;
            }
        }

        public void StartGravacaoFirmwareTest(string path)
        {
            try
            {
                // Only the file length is sent here. SendPacoteFirmwareTest reads the same path
                // later for the contents. FileInfo.Length throws FileNotFoundException if the file
                // is missing, before any command reaches the controller.
                FileInfo fileInfo = new FileInfo(path);
                // iniciar a gravação do novo firmware
                var status = quadatixDll.StartGravacaoFirmware(fileInfo.Length);
                // Firmware update order is StartGravacaoFirmware with the total file size, then
                // SendPacoteFirmwareTest, then StopGravacaoFirmwareTest, then ExecuteFirmwareTest.
                // Any status other than ComandoProcessadoComSucesso aborts the update and asks for a restart.
                if (status != EStatusGravacaoFirmware.ComandoProcessadoComSucesso)
                {
                    if (status == EStatusGravacaoFirmware.TamanhoMaiorQueOSuportadoPelaMemoria)
                    {
                        throw new Exception("O tamanho do arquivo é maior do que o suportado pela memória. Reinicie a operação.");
                    }
                    else
                    {
                        throw new Exception("Erro ao iniciar a gravação do novo firmware. Reinicie a operação.");
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public void SendPacoteFirmwareTest(string path)
        {

            try
            {
                // The port is opened explicitly just below, and the finally block closes it even
                // when an exception stops the transfer partway through.
                int contadorDePacotes = 0;
                // The same 200-byte buffer is filled and sent for every packet.
                byte[] dadosBuffer = new byte[200];
                //Abrir a comunicação com a porta de comunicação (USB ou SERIAl).
                quadatixDll.AbrirComunicacaoPorta();

                using (FileStream Arquivo = System.IO.File.OpenRead(path))
                {
                    // Tamanho counts the bytes still to read. For example, with reads of 200, 200
                    // and 50 bytes, a 450-byte file leaves 250, 50 and then 0, so three packets
                    // are sent.
                    int Tamanho = (int)Arquivo.Length;
                    while (Tamanho > 0)
                    {
                        // ler o próximo pedaço do arquivo
                        int pedaco = Arquivo.Read(dadosBuffer, 0, 200);
                        // A zero-byte read means the end of the stream. It ends the loop even if
                        // Tamanho is still above zero, so a stream shorter than its reported
                        // length cannot loop forever.
                        if (pedaco == 0)
                        {
                            break;
                        }
                        Tamanho -= pedaco;
                        // enviar o buffer 
                        var tentativas = 0;
                        var status = EStatusGravacaoFirmware.ComandoProcessadoComSucesso;
                        // Only PerdaDePacote is retried, with at most 4 sends of the same buffer
                        // and the same counter. Any other status leaves the loop after the first
                        // send. If the fourth try is still lost, the error below is raised.
                        do
                        {
                            // contador de envios, se passar de 4 tentativas erro.
                            status = quadatixDll.SendPacoteFirmware(dadosBuffer, contadorDePacotes, false);
                            tentativas++;
                        } while (status == EStatusGravacaoFirmware.PerdaDePacote && tentativas < 4);

                        // After the retry loop, any status other than success throws. The switch
                        // only picks the message, and an unlisted status gets the generic one.
                        if (status != EStatusGravacaoFirmware.ComandoProcessadoComSucesso)
                        {
                            switch (status)
                            {
                                case EStatusGravacaoFirmware.PonteiroDeMemoriaNaoInicializado:
                                    throw new Exception("O ponteiro de memória não foi inicializado. Reinicie a operação.");
                                case EStatusGravacaoFirmware.MemoriaCheia:
                                    throw new Exception("A memória esta cheia. Reinicie a operação.");
                                case EStatusGravacaoFirmware.PerdaDePacote:
                                    throw new Exception("Houve perda de pacotes durante o envio. Reinicie a operação.");
                                case EStatusGravacaoFirmware.ErroDeGravacaoDeMemoria:
                                    throw new Exception("Erro ao efetuar a gravação do firmware na memória. Reinicie a operação.");
                                default:
                                    throw new Exception("Erro durante a gravação do novo firmware. Reinicie a operação.");
                            }
                        }
                        // The counter moves on only after a packet succeeds, so the numbers run 0
                        // to 255 and then wrap to 0. For example, the 256th packet goes with 255
                        // and the 257th with 0.
                        contadorDePacotes++;
                        if (contadorDePacotes > 255)
                        {
                            contadorDePacotes = 0;
                        }
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                //Fechar a comunicação com a porta de comunicação (USB ou Serial);
                quadatixDll.FecharComunicacaoPorta();
            }
        }

        /// <summary>
        /// Must come after every packet has been sent, and before ExecuteFirmwareTest starts the
        /// new firmware.
        /// </summary>
        public void StopGravacaoFirmwareTest()
        {
            try
            {
                // encerrar o envio do firmware
                var statusEnvio = quadatixDll.StopGravacaoFirmware();
                // Any status other than success becomes an exception, so the caller never reaches
                // ExecuteFirmwareTest after a failed stop.
                if (statusEnvio != EStatusGravacaoFirmware.ComandoProcessadoComSucesso)
                {
                    // NaoExisteAplicativoNovoNaMemoria gets its own message because it means no new application reached
                    // the memory. Every other failure shares the generic message.
                    if (statusEnvio == EStatusGravacaoFirmware.NaoExisteAplicativoNovoNaMemoria)
                    {
                        throw new Exception("Não existe aplicativo novo na memória. Reinicie a operação.");
                    }
                    else
                    {
                        throw new Exception("Erro ao encerrar a gravação do novo firmware. Reinicie a operação.");
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public void ExecuteFirmwareTest()
        {
            try
            {
                // executar o firmware novo no concentrador...

                bool aguarda = true;
                // The starting value is overwritten by the first ExecuteFirmware call, because the
                // do loop always runs at least once.
                var status = EStatusGravacaoFirmware.CalculandoCheck;
                // This polls ExecuteFirmware with no delay and no attempt limit. It loops for as
                // long as the controller keeps reporting CalculandoCheck.
                do
                {
                    status = quadatixDll.ExecuteFirmware();
                    // The first status other than CalculandoCheck ends the polling, and that
                    // status is the one the switch below judges.
                    if (status != EStatusGravacaoFirmware.CalculandoCheck)
                    {
                        aguarda = false;
                    }
                } while (aguarda);

                // Only ComandoProcessadoComSucesso returns normally. Every other final status, including ones not
                // listed, becomes an exception.
                switch (status)
                {
                    case EStatusGravacaoFirmware.ErroDeGravacaoDeMemoria:
                        throw new Exception("Erro de gravação de memória. Reinicie a operação.");
                    case EStatusGravacaoFirmware.NaoExisteAplicativoNovoNaMemoria:
                        throw new Exception("Não existe aplicativo novo na memória. Reinicie a operação.");
                    case EStatusGravacaoFirmware.ComandoProcessadoComSucesso:
                        break;
                    default:
                        throw new Exception("Erro ao iniciar o novo firmware. Reinicie a operação.");
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
