/*
 * Exercises the controller-level commands of Comunicacao against the simulated controller held by
 * the shared fixture: serial number, ID, versions, clock, reader configuration and WiTag
 * registration. Some of them also run through PellaRia's Exemplo class. Each test first arranges
 * state directly on f.Controlador, then sends commands over the TCP link the fixture points at it.
 * It then checks both the returned values and the controller's own fields. The constructor resets
 * the shared fixture, and the collection keeps every test sequential over the one server.
 */
using System;
using System.Globalization;
using Quadatix.Classes;
using Quadatix.Enumeracoes;
using Quadatix.Stubs;
using Xunit;

namespace Quadatix.Tests
{
    [Collection("Concentrador")]
    public class ConcentradorTests
    {
        readonly ConcentradorFixture f;

        public ConcentradorTests(ConcentradorFixture f)
        {
            this.f = f;
            // Reiniciar runs once per test because xUnit builds a new instance of this class for
            // each test. Without it, serial numbers, clock offsets or removed commands from one
            // test would carry into the next.
            f.Reiniciar();
        }

        /// <summary>
        /// Clock readings are compared with a tolerance of under five seconds either way, because
        /// the controller's clock keeps running between setting and reading. The failure message
        /// shows both values in round-trip format.
        /// </summary>
        static void Perto(DateTime esperado, DateTime lido)
        {
            Assert.True(Math.Abs((lido - esperado).TotalSeconds) < 5, string.Format("{0:O} longe de {1:O}", lido, esperado));
        }

        [Fact]
        public void SetNumeroSerieConcentrador_LidoNaVersao()
        {
            var c = f.NovaComunicacao();

            Assert.Equal(EStatusComando.ComandoProcessadoComSucesso, c.SetNumeroSerieConcentrador("QX12345"));
            var versao = c.GetVersaoConcentrador();
            Assert.Equal("QX12345", versao.NumeroSerie);
            // The hardware, firmware and protocol versions are fixed values of the simulated
            // controller; only the serial number comes from the set call.
            Assert.Equal("2.1.0", versao.VersaoHardware);
            Assert.Equal("1.0.3", versao.FirmwareBIOS);
            Assert.Equal("3.2.7", versao.FirmwareAplicativo);
            Assert.Equal("1.4.0", versao.Protocolo);
            // This is also checked on the controller, so the value must have reached it and not
            // merely been echoed in the reply.
            Assert.Equal("QX12345", f.Controlador.NumeroSerie);
        }

        [Fact]
        public void SetIDConcentrador_LidoNaVersao()
        {
            var c = f.NovaComunicacao();

            Assert.Equal(EStatusComando.ComandoProcessadoComSucesso, c.SetIDConcentrador(42));
            Assert.Equal(42, f.Controlador.IDConcentrador);
            Assert.Equal(42, c.GetVersaoConcentrador().ID);
        }

        [Fact]
        public void GetVersaoLeitores_SoOndeHaLeitor()
        {
            f.Controlador.Bicos[1] = new BicoSimulado { Numero = 1, Slot = 1, Canal = 2, ComLeitor = true };
            f.Controlador.Bicos[2] = new BicoSimulado { Numero = 2, Slot = 0, Canal = 0 };

            var versoes = f.NovaComunicacao().GetVersaoLeitores();

            // Sixteen entries come back even though only two nozzles exist, and positions without
            // a reader read "0.0.0".
            Assert.Equal(16, versoes.Count);
            Assert.Equal(new[] { "1.4.0", "2.0.1" }, versoes[7]);   // slot 1, canal 2
            Assert.Equal(new[] { "0.0.0", "0.0.0" }, versoes[1]);   // nozzle without a reader
        }

        [Fact]
        public void GetStatusFast_RelogioBicosEAbastecimentos()
        {
            // A three-day offset shows that the first entry is the controller's clock, not the
            // machine's.
            f.Controlador.DiferencaRelogio = TimeSpan.FromDays(-3);
            f.Controlador.Bicos[1] = new BicoSimulado { Numero = 1, Slot = 0 };
            f.Controlador.Bicos[3] = new BicoSimulado { Numero = 3, Slot = 1 };
            f.Controlador.Abastecimentos.Add(new AbastecimentoSimulado { Endereco = 1, Bico = 3 });
            f.Controlador.Abastecimentos.Add(new AbastecimentoSimulado { Endereco = 2, Bico = 3 });
            f.Controlador.Abastecimentos.Add(new AbastecimentoSimulado { Endereco = 3, Bico = 3, Status = '<' });

            var status = f.NovaComunicacao().GetStatusFast();

            // The five entries are the clock, the board count, the nozzle count, a 100-character
            // presence string and a 100-character count string.
            Assert.Equal(5, status.Count);
            Perto(DateTime.Now.AddDays(-3), DateTime.ParseExact(status[0], "dd/MM/yyyy HH:mm:ss", CultureInfo.GetCultureInfo("pt-BR")));
            // Nozzles 1 and 3 sit on slots 0 and 1, which gives 2 boards.
            Assert.Equal("2", status[1]);   // reading boards
            Assert.Equal("2", status[2]);   // nozzles
            // There is one letter per nozzle number from 1 to 100: 'S' where a nozzle exists (1
            // and 3) and 'N' elsewhere.
            Assert.Equal("SNS" + new string('N', 97), status[3]);
            // Nozzle 3 owns three fillings but reads 2, because the one with Status '<' is not
            // counted.
            Assert.Equal("002" + new string('0', 97), status[4]);
        }

        [Fact]
        public void SetRelogioConcentrador_LidoDeVolta()
        {
            var c = f.NovaComunicacao();

            // The argument is in yyMMddHHmmss form, here 29 February 2024 15:30:45, a leap day.
            Assert.Equal(EStatusComando.ComandoProcessadoComSucesso, c.SetRelogioConcentrador("240229153045"));
            Perto(new DateTime(2024, 2, 29, 15, 30, 45), c.GetRelogioConcentrador());
        }

        [Fact]
        public void RelogioLegado_SetClockSetIntClockCobSetClock()
        {
            var c = f.NovaComunicacao();
            var agora = DateTime.Now;

            // A five-hour offset makes the effect of SetClock("AUTO") visible: afterwards the
            // controller is expected to be back near the machine's time.
            f.Controlador.DiferencaRelogio = TimeSpan.FromHours(5);
            Assert.True(c.SetClock("AUTO"));
            Perto(DateTime.Now, f.Controlador.Agora);

            // Day, hour and minute given; year and month from the machine, seconds zero.
            var esperado = new DateTime(agora.Year, agora.Month, agora.Day, 7, 5, 0);
            Assert.True(c.SetIntClock((byte)agora.Day, 7, 5));
            Perto(esperado, f.Controlador.Agora);

            esperado = new DateTime(agora.Year, agora.Month, agora.Day, 9, 30, 0);
            // CobSetClock receives only ddHHmm, built from today's day, and the ref string comes
            // back as a full yyMMddHHmmss timestamp.
            string dados = string.Format("{0:00}0930", agora.Day);
            Assert.True(c.CobSetClock(ref dados));
            Perto(esperado, DateTime.ParseExact(dados, "yyMMddHHmmss", CultureInfo.InvariantCulture));
        }

        [Fact]
        public void ConfiguracaoDeLeitorDeCartoes_IniciaEEncerra()
        {
            var c = f.NovaComunicacao();

            // Slot 2 and channel 3 are recorded on the controller for as long as configuration is
            // in progress.
            Assert.Equal(EStatusComando.ComandoProcessadoComSucesso, c.StartConfiguracaoDeLeitorDeCartoes(2, 3));
            Assert.True(f.Controlador.ConfigurandoLeitor);
            Assert.Equal(2, f.Controlador.SlotLeitor);
            Assert.Equal(3, f.Controlador.CanalLeitor);

            Assert.Equal(EStatusComando.ComandoProcessadoComSucesso, c.EndConfiguracaoDeLeitorDeCartoes());
            Assert.False(f.Controlador.ConfigurandoLeitor);

            // Ending again is a processing error.
            Assert.Equal(EStatusComando.ErroNoProcessamento, c.EndConfiguracaoDeLeitorDeCartoes());
        }

        [Fact]
        public void CadastroWiTag_IniciaParaELimpa()
        {
            var c = f.NovaComunicacao();
            // Three tags are preset so that the clean command visibly brings the count to zero.
            f.Controlador.TagsWiTag = 3;

            Assert.Equal(EStatusComando.ComandoProcessadoComSucesso, c.StartCadastroWiTag());
            Assert.True(f.Controlador.CadastrandoWiTag);
            Assert.Equal(EStatusComando.ComandoProcessadoComSucesso, c.StopCadastroWiTag());
            Assert.False(f.Controlador.CadastrandoWiTag);
            Assert.Equal(EStatusComando.ComandoProcessadoComSucesso, c.CleanCadastroWiTag());
            Assert.Equal(0, f.Controlador.TagsWiTag);
        }

        [Fact]
        public void PellaRia_GetVersaoHardware()
        {
            // The serial is set straight on the controller, so a matching value read through the
            // Exemplo class can only have come over the link.
            f.Controlador.NumeroSerie = "QX777";

            var versao = new PellaRia.Exemplo().GetVersaoConcentradorTest();

            Assert.Equal("QX777", versao.NumeroSerie);
            Assert.Equal("3.2.7", versao.FirmwareAplicativo);
            Assert.Equal("1.4.0", versao.Protocolo);
        }

        [Fact]
        public void PellaRia_RelogioAcertadoELido()
        {
            f.Controlador.DiferencaRelogio = TimeSpan.FromHours(-2);
            var exemplo = new PellaRia.Exemplo();

            // The Exemplo sets the controller from the machine's clock, so the two-hour offset
            // must be gone when the clock is read back.
            exemplo.SetRelogioConcentradorTest();

            Perto(DateTime.Now, exemplo.GetRelogioConcentradorTest());
        }

        [Fact]
        public void SemResposta_ErroNoProcessamentoEMinValue()
        {
            // With these three command codes taken out of the controller's table, the calls below
            // get no reply. Each one reports that failure its own way: an error status,
            // DateTime.MinValue and null.
            f.Controlador.Comandos.Remove("RS");
            f.Controlador.Comandos.Remove("RL");
            f.Controlador.Comandos.Remove("VC");
            var c = f.NovaComunicacao();

            Assert.Equal(EStatusComando.ErroNoProcessamento, c.SetRelogioConcentrador("240229153045"));
            Assert.Equal(DateTime.MinValue, c.GetRelogioConcentrador());
            Assert.Null(c.GetVersaoConcentrador());
        }
    }
}
