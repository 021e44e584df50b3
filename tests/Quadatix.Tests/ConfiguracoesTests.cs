/*
 * Round-trips the controller's stored configuration through Comunicacao: LAN settings, SMTP
 * server, user and recipients, fuel types, totals schedule, table files, the log and firmware
 * upload. Each setter is followed by the matching getter over the TCP link, or its result is
 * compared with the fields of the simulated controller. The firmware tests drive PellaRia's
 * Exemplo in the order start, send packets, stop, execute, using temporary files from ComArquivo.
 * The simulated controller's PerderPacote and PerdasDoPacote fields make packets get lost. As in
 * the rest of the collection, each test begins from the fixture's Reiniciar.
 */
using System;
using System.IO;
using System.Linq;
using Quadatix.Enumeracoes;
using Quadatix.Estruturas_de_Dados;
using Xunit;

namespace Quadatix.Tests
{
    [Collection("Concentrador")]
    public class ConfiguracoesTests
    {
        readonly ConcentradorFixture f;

        public ConfiguracoesTests(ConcentradorFixture f)
        {
            this.f = f;
            // Gives each test a new controller and fresh TCP link settings, whatever the previous
            // test changed.
            f.Reiniciar();
        }

        [Fact]
        public void SetConfiguracaoLan_LidaDeVolta()
        {
            var c = f.NovaComunicacao();
            // DHCP is true and the port is a string, and both must survive the round trip
            // unchanged.
            var lan = new SConfiguracaoTCPIP { EnderecoIP = "10.1.1.200", Mascara = "255.255.255.0", Gateway = "10.1.1.1", DNS = "8.8.4.4", Porta = "3001", DHCP = true };

            Assert.Equal(EStatusComando.ComandoProcessadoComSucesso, c.SetConfiguracaoLan(lan));
            var lida = c.GetConfiguracaoLan();

            Assert.Equal(lan.EnderecoIP, lida.EnderecoIP);
            Assert.Equal(lan.Mascara, lida.Mascara);
            Assert.Equal(lan.Gateway, lida.Gateway);
            Assert.Equal(lan.DNS, lida.DNS);
            Assert.Equal("3001", lida.Porta);
            Assert.True(lida.DHCP);
        }

        [Fact]
        public void ServidorSMTP_LidoNasDuasFormas()
        {
            var c = f.NovaComunicacao();
            var config = new SConfiguracaoEmail { Endereco = "smtp.posto.example", Porta = "465" };
            Assert.Equal(EStatusComando.ComandoProcessadoComSucesso, c.SetConfiguracaoServidorSMTP(config));

            // Usuario is preset to show that the ref overload fills only the server fields and
            // keeps the rest of the struct as passed.
            var lido = new SConfiguracaoEmail { Usuario = "mantido" };
            c.GetConfiguracaoServidorSMTP(ref lido);
            Assert.Equal("smtp.posto.example", lido.Endereco);
            Assert.Equal("465", lido.Porta);
            Assert.Equal("mantido", lido.Usuario);

            // The second form returns a new struct instead of filling one passed by reference.
            var lido2 = c.GetConfiguracaoServidorSMTP2();
            Assert.Equal("smtp.posto.example", lido2.Endereco);
            Assert.Equal("465", lido2.Porta);
        }

        [Fact]
        public void UsuarioSMTP_LidoNasDuasFormas()
        {
            var c = f.NovaComunicacao();
            var config = new SConfiguracaoEmail { Usuario = "usuario@posto.example", Senha = "segredo", Autenticacao = true, IdentificacaoPosto = "Posto Central" };
            Assert.Equal(EStatusComando.ComandoProcessadoComSucesso, c.SetConfiguracaoUsuarioSMTP(config));

            // Endereco is preset for the same reason: reading the user settings must leave the
            // server field untouched.
            var lido = new SConfiguracaoEmail { Endereco = "mantido" };
            c.GetConfiguracaoUsuarioSMTP(ref lido);
            Assert.Equal("usuario@posto.example", lido.Usuario);
            Assert.Equal("segredo", lido.Senha);
            Assert.True(lido.Autenticacao);
            Assert.Equal("Posto Central", lido.IdentificacaoPosto);
            Assert.Equal("mantido", lido.Endereco);

            var lido2 = c.GetConfiguracaoUsuarioSMTP2();
            Assert.Equal("usuario@posto.example", lido2.Usuario);
            Assert.Equal("Posto Central", lido2.IdentificacaoPosto);
        }

        [Fact]
        public void DestinatarioSMTP_LidoDeVoltaPorTipo()
        {
            var c = f.NovaComunicacao();
            // Recipients are keyed by code and type together.
            Assert.Equal(EStatusComando.ComandoProcessadoComSucesso, c.SetDestinatarioSMTP(new SDestinatarioSMTP { Codigo = 2, Tipo = 'T', Email = "tecnica@posto.example" }));

            var lido = c.GetDestinatarioSMTP(2, 'T');
            Assert.Equal(2, lido.Codigo);
            Assert.Equal("tecnica@posto.example", lido.Email);
            // The same code under the other type is another recipient, with no e-mail yet.
            Assert.Equal("", c.GetDestinatarioSMTP(2, 'P').Email);
        }

        [Fact]
        public void TipoCombustivel_LidoDeVolta_CodigoInexistenteEhErroDeLeitura()
        {
            var c = f.NovaComunicacao();
            Assert.Equal(EStatusComando.ComandoProcessadoComSucesso, c.SetTipoCombustivel(new SCombustivel { Codigo = 3, Grupo = 2, Descricao = "Diesel S10" }));

            var lido = c.GetTipoCombustivel(3);
            Assert.False(lido.ErroLeitura);
            Assert.Equal(2, lido.Grupo);
            Assert.Equal("Diesel S10", lido.Descricao);

            // Code 4 was never set, so the failed read is flagged by ErroLeitura and not by an
            // exception.
            Assert.True(c.GetTipoCombustivel(4).ErroLeitura);
        }

        [Fact]
        public void HorarioEnvioTotais_LidoDeVolta_CodigoSemHorarioEhZero()
        {
            var c = f.NovaComunicacao();
            Assert.Equal(EStatusComando.ComandoProcessadoComSucesso, c.SetHorarioEnvioTotais(new SHorarioEnvioTotais { Codigo = 1, Hora = 22, Minuto = 45 }));

            var lido = c.GetHorarioEnvioTotais(1);
            Assert.Equal(1, lido.Codigo);
            Assert.Equal(22, lido.Hora);
            Assert.Equal(45, lido.Minuto);

            // A code with no schedule reads back as Codigo 0.
            Assert.Equal(0, c.GetHorarioEnvioTotais(2).Codigo);
        }

        [Fact]
        public void Exemplo_ConfiguracaoSMTP_LidaDeVolta()
        {
            var exemplo = new PellaRia.Exemplo();
            exemplo.SetConfiguracaoServidorSMTPTest();

            var config = exemplo.GetConfiguracaoServidorSMTPTest();
            Assert.Equal("smtp.exemplo.example", config.Endereco);
            Assert.Equal("587", config.Porta);
        }

        [Fact]
        public void Exemplo_GravacaoDeFirmware_Completa()
        {
            // 450 bytes make three 200-byte packets (200, 200 and 50). The cast of i * 7 to byte
            // wraps, which gives varied content.
            byte[] imagem = Enumerable.Range(0, 450).Select(i => (byte)(i * 7)).ToArray();
            ComArquivo(imagem, caminho =>
            {
                GraveFirmware(new PellaRia.Exemplo(), caminho);

                // The count stays at three, so no extra packet is sent for the tail.
                Assert.Equal(3, f.Controlador.PacotesFirmware);
                // The padding of the last 200-byte buffer is not part of the image.
                Assert.Equal(imagem, f.Controlador.Firmware.ToArray());
                // This flag is set only by the last step, ExecuteFirmwareTest.
                Assert.True(f.Controlador.FirmwareExecutado);
            });
        }

        [Fact]
        public void Exemplo_PacotePerdido_ReenviadoAteQuatroVezes()
        {
            // The controller drops packet 1 once, and after the resend it sets the field back to
            // -1.
            f.Controlador.PerderPacote = 1;
            byte[] imagem = Enumerable.Range(0, 450).Select(i => (byte)i).ToArray();
            ComArquivo(imagem, caminho =>
            {
                GraveFirmware(new PellaRia.Exemplo(), caminho);

                // A value of -1 shows that the lost packet was taken on resend. The image is still
                // complete and in order.
                Assert.Equal(-1, f.Controlador.PerderPacote);
                Assert.Equal(3, f.Controlador.PacotesFirmware);
                Assert.Equal(imagem, f.Controlador.Firmware.ToArray());

                // Lost on all four sends: the upload stops there.
                f.Controlador.PerderPacote = 1;
                // Four losses of the same packet use up every resend, so SendPacoteFirmwareTest
                // throws and the upload stops there.
                f.Controlador.PerdasDoPacote = 4;
                var exemplo = new PellaRia.Exemplo();
                exemplo.StartGravacaoFirmwareTest(caminho);
                var perda = Assert.Throws<Exception>(() => exemplo.SendPacoteFirmwareTest(caminho));
                Assert.StartsWith("Houve perda de pacotes", perda.Message);
                Assert.Equal(-1, f.Controlador.PerderPacote);
            });
        }

        [Fact]
        public void Exemplo_Firmware_TamanhoGrandeEParadaSemImagemRecusados()
        {
            var exemplo = new PellaRia.Exemplo();
            // An image one byte over the controller's limit is refused at the start step, before
            // any packet is sent.
            ComArquivo(new byte[Stubs.Controlador.TamanhoMaximoFirmware + 1], caminho =>
            {
                var ex = Assert.Throws<Exception>(() => exemplo.StartGravacaoFirmwareTest(caminho));
                Assert.StartsWith("O tamanho do arquivo é maior", ex.Message);
            });

            // The start above failed, so nothing was loaded and stopping has no image to finish.
            var semImagem = Assert.Throws<Exception>(() => exemplo.StopGravacaoFirmwareTest());
            Assert.StartsWith("Não existe aplicativo novo na memória", semImagem.Message);

            // A packet is refused before a start, and the status says so.
            Assert.Equal(EStatusGravacaoFirmware.PonteiroDeMemoriaNaoInicializado, f.NovaComunicacao().SendPacoteFirmware(new byte[10], 0, true));
        }

        [Fact]
        public void GraveLogDoQuadatix_GravaOLogNoArquivo()
        {
            // More than four 200-byte chunks.
            f.Controlador.Log = Enumerable.Range(0, 950).Select(i => (byte)('a' + i % 26)).ToArray();
            // GetTempFileName creates the file, and the finally block deletes it whether or not
            // the assertions pass.
            string caminho = Path.GetTempFileName();
            try
            {
                // The 950 bytes come back as four full 200-byte chunks and one of 150. They must
                // be joined in order, byte for byte.
                Assert.Equal(EStatusComando.ComandoProcessadoComSucesso, f.NovaComunicacao().GraveLogDoQuadatix(caminho));
                Assert.Equal(f.Controlador.Log, File.ReadAllBytes(caminho));
            }
            finally
            {
                File.Delete(caminho);
            }
        }

        [Fact]
        public void GraveLogDoQuadatix_NomeiaOsComandosQueMudaramOEstado()
        {
            f.Controlador.Bicos[1] = new Quadatix.Stubs.BicoSimulado { Numero = 1 };
            // Nozzle 1 is given a price before the value preset is sent to it.
            f.Controlador.Bicos[1].Precos[0] = 2599;
            f.Controlador.Bicos[2] = new Quadatix.Stubs.BicoSimulado { Numero = 2 };
            var c = f.NovaComunicacao();
            c.SetValorAbastecimento(1, "1000");
            c.BloquearBico(2);
            string caminho = Path.GetTempFileName();
            try
            {
                // Reads change nothing and are not in the log.
                Assert.Equal(EStatusComando.ComandoProcessadoComSucesso, c.GraveLogDoQuadatix(caminho));
                string[] linhas = File.ReadAllLines(caminho);
                // Only the preset and the lock change state, so exactly two lines are written, in
                // the order the commands were sent. The text before each suffix is not checked.
                Assert.Equal(2, linhas.Length);
                Assert.EndsWith(" PV: preset por valor no bico 1", linhas[0]);
                Assert.EndsWith(" BB: bico 2 bloqueado", linhas[1]);
            }
            finally
            {
                File.Delete(caminho);
            }
        }

        [Fact]
        public void ArquivoDeTabela_Gravado_TamanhoDiferenteRecusado()
        {
            var c = f.NovaComunicacao();
            // The 300 bytes go as packet 0 of 200 and packet 1 of 100, and i % 251 keeps every
            // value below 251.
            byte[] tabela = Enumerable.Range(0, 300).Select(i => (byte)(i % 251)).ToArray();

            // The last argument matches the packet number later given to FimEnvioArqTabela: 1
            // here, where two packets are sent.
            Assert.Equal(EStatusComando.ComandoProcessadoComSucesso, c.InicEnvioArqTabela("P", tabela.Length, 1));
            Assert.Equal(EStatusComando.ComandoProcessadoComSucesso, c.EnvioArqTabela("P", 0, tabela.Take(200).ToArray()));
            Assert.Equal(EStatusComando.ComandoProcessadoComSucesso, c.EnvioArqTabela("P", 1, tabela.Skip(200).ToArray()));
            Assert.Equal(EStatusComando.ComandoProcessadoComSucesso, c.FimEnvioArqTabela("P", 1));
            // The stored table is keyed by the char 'P', the single letter of the type string.
            Assert.Equal(tabela, f.Controlador.ArquivosDeTabela['P']);

            // Ended short of the announced size: 'D', a parameter error.
            Assert.Equal(EStatusComando.ComandoProcessadoComSucesso, c.InicEnvioArqTabela("C", 100, 0));
            Assert.Equal(EStatusComando.ComandoProcessadoComSucesso, c.EnvioArqTabela("C", 0, new byte[50]));
            // 100 bytes were announced but only 50 arrived, so ending is refused with a parameter
            // error.
            Assert.Equal(EStatusComando.ErroDeParametro, c.FimEnvioArqTabela("C", 0));
            // A refused table is not stored.
            Assert.False(f.Controlador.ArquivosDeTabela.ContainsKey('C'));
        }

        /// <summary>
        /// The four steps as Home's buttons run them.
        /// </summary>
        static void GraveFirmware(PellaRia.Exemplo exemplo, string caminho)
        {
            // The order matters, as the failure test above shows: packets need a started upload,
            // and stopping needs an image in memory.
            exemplo.StartGravacaoFirmwareTest(caminho);
            exemplo.SendPacoteFirmwareTest(caminho);
            exemplo.StopGravacaoFirmwareTest();
            exemplo.ExecuteFirmwareTest();
        }

        /// <summary>
        /// Writes the content to a temporary file and runs the test with its path. The file is
        /// deleted afterwards, even when an assertion fails.
        /// </summary>
        static void ComArquivo(byte[] conteudo, Action<string> teste)
        {
            string caminho = Path.GetTempFileName();
            try
            {
                File.WriteAllBytes(caminho, conteudo);
                teste(caminho);
            }
            finally
            {
                File.Delete(caminho);
            }
        }
    }
}
