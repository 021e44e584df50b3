/*
 * Checks the tank gauge, meter, delivery, nozzle-to-tank, environment sensor and fleet calls of
 * the communication object against the controller held by the shared ConcentradorFixture. Each
 * test resets the fixture in the constructor and seeds f.Controlador's tanks, meters, pending
 * delivery or fleet records. It then compares what the call decodes, or what the controller stored
 * after a setter. Temperatures travel as tenths of a degree, so 265 reads as 26,5. Setters are
 * read back through the matching getter with distinct field values, so a field mapped to the wrong
 * place fails.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Quadatix.Classes;
using Quadatix.Enumeracoes;
using Quadatix.Estruturas_de_Dados;
using Quadatix.Stubs;
using Xunit;

namespace Quadatix.Tests
{
    /// <summary>
    /// Shares the collection with PrecosTests, so the two classes never run in parallel on the one
    /// controller.
    /// </summary>
    [Collection("Concentrador")]
    public class TanquesTests
    {
        readonly ConcentradorFixture f;

        public TanquesTests(ConcentradorFixture f)
        {
            this.f = f;
            // Called before every test because xUnit creates a new instance per test. Checks such
            // as the all-zero BicosTanques table depend on this reset state.
            f.Reiniciar();
        }

        #region Tanques e medidores

        [Fact]
        public void GetStatusTank_ValoresDoTanque()
        {
            // Temperatura 265 in tenths becomes CombustivelTemperatura 26.5.
            f.Controlador.Tanques[2] = new TanqueSimulado { Litros = 123456, CombustivelMm = 1500, AguaMm = 12, Temperatura = 265 };

            SMedidor t = f.NovaComunicacao().GetStatusTank(2);

            Assert.False(t.ErroLeitura);
            Assert.True(t.TanqueAtivo);
            Assert.Equal(2, t.NumeroTanque);
            Assert.Equal(123456, t.CombustivelLitros);
            Assert.Equal(1500, t.CombustivelMilimetros);
            Assert.Equal(12, t.AguaMilimetros);
            Assert.Equal(26.5, t.CombustivelTemperatura, 3);
        }

        [Fact]
        public void GetStatusTank_SemComunicacao_SemTabela_Inativo()
        {
            // Each Modo letter must raise only its own flag: 'V' no communication, 'T' no table,
            // 'I' inactive. Each case still carries the tank number.
            f.Controlador.Tanques[1] = new TanqueSimulado { Modo = 'V' };
            f.Controlador.Tanques[2] = new TanqueSimulado { Modo = 'T' };
            f.Controlador.Tanques[3] = new TanqueSimulado { Modo = 'I' };
            var c = f.NovaComunicacao();

            SMedidor v = c.GetStatusTank(1);
            SMedidor t = c.GetStatusTank(2);
            SMedidor i = c.GetStatusTank(3);

            Assert.True(v.SemComunicacao && !v.SemTabela && !v.ErroLeitura && v.NumeroTanque == 1);
            Assert.True(t.SemTabela && !t.SemComunicacao && !t.ErroLeitura && t.NumeroTanque == 2);
            Assert.True(!i.TanqueAtivo && !i.SemTabela && !i.SemComunicacao && !i.ErroLeitura && i.NumeroTanque == 3);
        }

        [Fact]
        public void GetStatusMedidor_ValoresDoMedidor()
        {
            // All values differ, so a swapped field fails; Temperatura 251 becomes 25.1.
            f.Controlador.Medidores[4] = new MedidorSimulado { TotalLitros = 20000, CombustivelLitros = 15000, CombustivelMm = 1200, AguaLitros = 30, AguaMm = 5, EspacoLivre = 5000, Temperatura = 251 };

            SMedidor m = f.NovaComunicacao().GetStatusMedidor(4);

            Assert.False(m.ErroLeitura);
            Assert.Equal(4, m.NumeroTanque);
            Assert.Equal(new[] { 20000, 15000, 1200, 30, 5, 5000 },
                new[] { m.TotalLitros, m.CombustivelLitros, m.CombustivelMilimetros, m.AguaLitros, m.AguaMilimetros, m.EspacoLivre });
            Assert.Equal(25.1, m.CombustivelTemperatura, 3);
        }

        [Fact]
        public void GetTesteMedidores_SoOEhSucesso()
        {
            var c = f.NovaComunicacao();
            Assert.Equal(EStatusComando.ComandoProcessadoComSucesso, c.GetTesteMedidores());

            // Any answer other than success, here 'F', is reported as ErroNoProcessamento.
            f.Controlador.TesteMedidores = 'F';
            Assert.Equal(EStatusComando.ErroNoProcessamento, c.GetTesteMedidores());
        }

        [Fact]
        public void SetBicosTanques_LidaDeVolta()
        {
            // One entry per nozzle for 100 nozzles, cycling tanks 1, 2, 3, 4, 1 and so on.
            var tabela = Enumerable.Range(0, 100).Select(i => i % 4 + 1).ToList();
            var c = f.NovaComunicacao();

            Assert.Equal(EStatusComando.ComandoProcessadoComSucesso, c.SetBicosTanques(tabela));

            Assert.Equal(tabela, f.Controlador.BicosTanques);
            Assert.Equal(tabela, c.GetBicosTanques());
        }

        [Fact]
        public void SetBicosTanques_TabelaCurta_ErroDeParametroSemEnviar()
        {
            var c = f.NovaComunicacao();

            // A 99-entry table is refused before anything is sent, so the controller's table stays
            // all zero.
            Assert.Equal(EStatusComando.ErroDeParametro, c.SetBicosTanques(Enumerable.Repeat(3, 99).ToList()));

            Assert.True(f.Controlador.BicosTanques.All(b => b == 0));
        }

        [Fact]
        public void GetDescarga_ConfirmaDescarga_DepoisSemDescargas()
        {
            // From 08:30:05 to 09:10:45 is 40 min 40 s, which matches DuracaoSegundos 2440. 2000 +
            // 15000 matches VolumeFinal 17000.
            var inicio = new DateTime(2024, 3, 15, 8, 30, 5);
            var fim = new DateTime(2024, 3, 15, 9, 10, 45);
            f.Controlador.DescargaPendente = new DescargaSimulada
            {
                Tanque = 3, Inicio = inicio, Fim = fim, Volume = 15000, VolumeInicial = 2000, VolumeFinal = 17000,
                TemperaturaInicial = 250, TemperaturaFinal = 262, VolumeEscoado = 40, DuracaoSegundos = 2440
            };
            var c = f.NovaComunicacao();

            Descarga d = c.GetDescarga();

            Assert.False(d.ErroLeitura);
            Assert.False(d.SemDescargas);
            Assert.Equal(3, d.numero_tanque);
            // Dates come back as the current culture's string of the date at midnight, and times
            // as hours, minutes and seconds.
            Assert.Equal(inicio.Date.ToString(), d.data_inicio);
            Assert.Equal("08:30:05", d.hora_inicio);
            Assert.Equal(fim.Date.ToString(), d.data_fim);
            Assert.Equal("09:10:45", d.hora_fim);
            Assert.Equal(new[] { 15000, 2000, 17000, 40, 2440 },
                new[] { d.volume_descarga, d.volume_inicial, d.volume_final, d.volume_escoado, d.duracao_seg });
            // 250 tenths becomes 25,0 in the current culture's N1 format; the expected strings are
            // built the same way, so the test holds under any culture.
            Assert.Equal(string.Format("{0:N1}", 25.0m), d.temperatura_inic);
            Assert.Equal(string.Format("{0:N1}", 26.2m), d.temperatura_fim);

            // Confirming tank 3 removes the pending delivery from the controller.
            Assert.Equal(EStatusComando.ComandoProcessadoComSucesso, c.SetConfirmaDescarga(3));
            Assert.Null(f.Controlador.DescargaPendente);

            // With nothing pending, SemDescargas is set but ErroLeitura is not: an empty queue is
            // not a read error.
            Descarga vazia = c.GetDescarga();
            Assert.True(vazia.SemDescargas);
            Assert.False(vazia.ErroLeitura);
        }

        #endregion

        #region Sensores de ambiente

        [Fact]
        public void SetEnvironmentSensorConfig_LidoDeVolta_ResetApaga()
        {
            var c = f.NovaComunicacao();
            // Addr 5 is the key used to read the record back.
            var sensor = new EnvironmentSensor { Addr = 5, Canal = 2, SerialNumber = 300, Name = "Tanque Norte" };

            Assert.Equal(EStatusComando.ComandoProcessadoComSucesso, c.SetEnvironmentSensorConfig(sensor));
            EnvironmentSensor lido = c.GetEnvironmentSensorConfig(5);

            Assert.Equal(5, lido.Addr);
            Assert.Equal(2, lido.Canal);
            Assert.Equal(300, lido.SerialNumber);
            Assert.Equal("Tanque Norte", lido.Name);

            // After the reset the controller answers 'N' (no record), read as Addr 0.
            Assert.Equal(EStatusComando.ComandoProcessadoComSucesso, c.SetResetSensorConfig());
            Assert.Empty(f.Controlador.Sensores);
            Assert.Equal(0, c.GetEnvironmentSensorConfig(5).Addr);
        }

        #endregion

        #region Quadatix Frota

        [Fact]
        public void SetQuadatixFrota2_LidoDeVolta()
        {
            // Values 1 to 10 are all different, so any two fields swapped in the round trip would
            // fail the array comparison.
            var frota = new SQuadatixFrota2
            {
                VersaoArquivoAbs = 1, LeituraTAGMot = 2, EntradaTecladoMot = 3, ValidaMot = 4, HabControleKm = 5,
                ModoKm = 6, TravaKmInvalido = 7, Digita2Km = 8, SalvaXLS = 9, SalvaHIR = 10
            };
            var c = f.NovaComunicacao();

            Assert.Equal(EStatusComando.ComandoProcessadoComSucesso, c.SetQuadatixFrota2(frota));
            SQuadatixFrota2 lido = c.GetQuadatixFrota2();

            Assert.False(lido.ErroLeitura);
            Assert.Equal(new short[] { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10 },
                new[] { lido.VersaoArquivoAbs, lido.LeituraTAGMot, lido.EntradaTecladoMot, lido.ValidaMot, lido.HabControleKm,
                    lido.ModoKm, lido.TravaKmInvalido, lido.Digita2Km, lido.SalvaXLS, lido.SalvaHIR });
        }

        [Fact]
        public void SetQuadatixFrota3_GravaServidor()
        {
            var servidor = new SQuadatixFrota3 { TipoServico = 2, PortaServico = 8080 };

            // Only the service type and port are checked on the controller side; there is no
            // getter round trip here.
            Assert.Equal(EStatusComando.ComandoProcessadoComSucesso, f.NovaComunicacao().SetQuadatixFrota3(servidor));

            Assert.Equal(2, f.Controlador.FrotaTipoServico);
            Assert.Equal(8080, f.Controlador.FrotaPortaServico);
        }

        /// <summary>
        /// One fleet record as the controller holds it. LeituraRegsFrota must return these bytes
        /// unchanged, and the confirmation 'A', 1, 7 below matches this record while 'A', 1, 8 does
        /// not.
        /// </summary>
        static readonly byte[] Registro = { (byte)'A', 1, 0x00, 0x00, 0x00, 0x07, 0x10, 0x20, 0x30 };

        [Fact]
        public void LeituraRegsFrota_ConfirmaRegFrota_RegistroSai()
        {
            f.Controlador.RegistrosFrota.Add(Registro);
            var c = f.NovaComunicacao();

            Assert.Equal(Registro, c.LeituraRegsFrota());
            // Confirming removes the record, after which a read of the empty queue returns a
            // single zero byte.
            Assert.True(c.ConfirmaRegFrota('A', 1, 7));

            Assert.Empty(f.Controlador.RegistrosFrota);
            Assert.Equal(new byte[] { 0 }, c.LeituraRegsFrota());
        }

        [Fact]
        public void ConfirmaRegFrota_OutroID_RegistroFica()
        {
            f.Controlador.RegistrosFrota.Add(Registro);

            // A confirmation for another ID returns false and leaves the record queued.
            Assert.False(f.NovaComunicacao().ConfirmaRegFrota('A', 1, 8));

            Assert.Single(f.Controlador.RegistrosFrota);
        }

        [Fact]
        public void ConfirmaRegFrota_RespostaCurta_Repetida()
        {
            f.Controlador.RegistrosFrota.Add(Registro);
            int pedidos = 0;
            // The original CR handler is kept so that later requests get the normal answer.
            var responder = f.Controlador.Comandos["CR"];
            // The post-increment makes only the first request see 0. That request gets the frame
            // built by Quadro from those bytes, and every later one goes to the original handler.
            f.Controlador.Comandos["CR"] = q => pedidos++ == 0 ? f.Controlador.Quadro("CR", (byte)'C', (byte)'R', (byte)'A', 0) : responder(q);

            Assert.True(f.NovaComunicacao().ConfirmaRegFrota('A', 1, 7));
            // Two requests show the first reply was not accepted and the call asked again before
            // returning true.
            Assert.Equal(2, pedidos);
        }

        #endregion
    }
}
