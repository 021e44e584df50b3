/*
 * Exercises the price, lock, preset and totals calls of the communication object against the
 * controller held by the shared ConcentradorFixture. Each call's returned status is checked, and
 * so is the state the controller records. Each test resets the fixture in the constructor, sets up
 * nozzles with Configure and opens a fresh communication through f.NovaComunicacao. It then
 * inspects the nozzle objects, f.Controlador.Abastecimentos or f.Controlador.Log to see what the
 * calls did. Prices are integers with three implied decimals and money values integers with two,
 * so 2599 is 2,599 per litre and 5000 is 50,00. Typed calls and their string and ref-parameter
 * variants are driven against the same nozzle, so all of them must agree on one stored value.
 */
using System;
using System.Globalization;
using System.Linq;
using Quadatix.Classes;
using Quadatix.Enumeracoes;
using Quadatix.Estruturas_de_Dados;
using Quadatix.Stubs;
using Xunit;

namespace Quadatix.Tests
{
    /// <summary>
    /// Prices, locks, presets and totals.
    /// </summary>
    [Collection("Concentrador")]
    public class PrecosTests
    {
        /// <summary>
        /// Fixture shared by every test in the "Concentrador" collection; xUnit runs the tests of
        /// one collection one at a time, so they never touch this controller concurrently.
        /// </summary>
        readonly ConcentradorFixture f;

        public PrecosTests(ConcentradorFixture f)
        {
            this.f = f;
            // xUnit builds a new instance of the class for every test, so Reiniciar is called
            // before each one. The Assert.Empty checks on Abastecimentos and Log rely on starting
            // from that reset state.
            f.Reiniciar();
        }

        /// <summary>
        /// Configures a nozzle on the stand-in, priced at preco (three decimals) unless preco is 0.
        /// </summary>
        BicoSimulado Configure(int numero, long preco)
        {
            // VirgulaPU 3 means three decimal places, so a stored 2599 reads back as ValorPorLitro
            // 2.599.
            var b = new BicoSimulado { Numero = numero, VirgulaPU = 3 };
            // Level 0 is written only for a positive price. Configure(n, 0) leaves the nozzle
            // without that price, which the no-price and set-then-read tests rely on.
            if (preco > 0) b.Precos[0] = preco;
            // The same object is stored and returned, so tests can assert on b.Precos and b.Status
            // after calls go through the controller.
            f.Controlador.Bicos[numero] = b;
            return b;
        }

        static double Numero(string texto)
        {
            // Parses decimal-comma text regardless of the current culture: "4,629" becomes "4.629"
            // and then 4.629.
            return double.Parse(texto.Replace(',', '.'), CultureInfo.InvariantCulture);
        }

        [Fact]
        public void SetPrecoBico_LidoDeVolta()
        {
            // With no price configured, the 2599 asserted below can only have come from
            // SetPrecoBico.
            var b = Configure(3, 0);
            var c = f.NovaComunicacao();

            Assert.Equal(EStatusComando.ComandoProcessadoComSucesso, c.SetPrecoBico(3, "2599"));
            Assert.Equal(2599, b.Precos[0]);
            Bico lido = c.GetPrecoDoBico(3);
            Assert.Equal(3, lido.VirgulaPU);
            Assert.Equal(2.599, lido.ValorPorLitro, 3);
        }

        [Fact]
        public void SetPrecoBicoNivel_LidoDeVolta()
        {
            var b = Configure(3, 2599);
            var c = f.NovaComunicacao();

            Assert.Equal(EStatusComando.ComandoProcessadoComSucesso, c.SetPrecoBicoNivel(3, 2, "2459"));
            // Only level 2 changes; the level-0 price 2599 set by Configure is not asserted here.
            Assert.Equal(2459, b.Precos[2]);
            Assert.Equal(2.459, c.GetPrecoDoBicoNivel(3, 2).ValorPorLitro, 3);
        }

        [Fact]
        public void ModoPrecoPorCartao_LidoDeVolta()
        {
            var c = f.NovaComunicacao();

            // The read-back "12" is the string the controller returns for the flag true with level
            // 2.
            Assert.Equal(EStatusComando.ComandoProcessadoComSucesso, c.SetModoPrecoPorCartao(true, 2));
            Assert.Equal("12", c.GetModoPrecoPorCartao());
        }

        [Fact]
        public void PrecosLegados_AlteramELeem()
        {
            var b = Configure(3, 2599);
            var c = f.NovaComunicacao();
            // Starts as ErroString so that the Error.None asserted after RefAltPreco proves the
            // call wrote the status.
            Error status = Error.ErroString;

            Assert.Equal(Error.None, c.AlteraPreco("3", 4.599, 3));
            Assert.Equal(4599, b.Precos[0]);
            c.RefAltPreco("3", 4.609, 3, ref status);
            Assert.Equal(Error.None, status);
            Assert.Equal(4609, b.Precos[0]);
            // The Cob form packs a two-digit nozzle ahead of the price digits: "034619" is nozzle
            // 03 at 4619, that is 4,619.
            Assert.Equal(Error.None, c.CobAlteraPreco("034619"));
            Assert.Equal(4619, b.Precos[0]);
            string dados = "034629";
            // Same layout as the Cob form; on return dados holds the reply "Bb" instead of the
            // input.
            c.VBSetPPL(ref dados);
            Assert.Equal("Bb", dados);
            Assert.Equal(4629, b.Precos[0]);

            // Every read variant must report the 4629 written last by VBSetPPL.
            Assert.Equal(4.629, c.LePPL("3"), 3);
            dados = "03";
            // The Cob read takes only the two-digit nozzle "03" and rewrites dados as nozzle plus
            // price, "034629".
            Assert.Equal(Error.None, c.CobLePPL(ref dados));
            Assert.Equal("034629", dados);
            stPPl ppl = c.LeStructPPL("3");
            Assert.Equal("3", ppl.Bico);
            Assert.Equal(4.629, Numero(ppl.PPL), 3);
            dados = "3";
            c.VBLePPL(ref dados);
            Assert.Equal(4.629, Numero(dados), 3);

            // A nozzle that gives no status leaves no price.
            f.Controlador.Comandos.Remove("SB");
            dados = "3";
            c.VBLePPL(ref dados);
            Assert.Equal(string.Empty, dados);
        }

        [Fact]
        public void BloqueioELiberacao_MudamOStatus()
        {
            var b = Configure(3, 2599);
            var c = f.NovaComunicacao();
            // Seeded with an error value so the later Error.None proves RefAutoLibera set it.
            Error status = Error.ErroString;
            string bico = "3";

            Assert.Equal(EStatusComando.ComandoProcessadoComSucesso, c.BloquearBico(3));
            Assert.Equal('B', b.Status);
            Assert.Equal(EStatusComando.ComandoProcessadoComSucesso, c.DesbloquearBico(3));
            Assert.Equal('L', b.Status);
            Assert.Equal(Error.None, c.BloqueiaBico("3"));
            Assert.Equal('B', b.Status);
            Assert.Equal(Error.None, c.AutoLibera("3"));
            Assert.Equal('L', b.Status);
            c.RefBloqueiaBico("3", ref status);
            Assert.Equal('B', b.Status);
            c.RefAutoLibera("3", ref status);
            Assert.Equal(Error.None, status);
            Assert.Equal('L', b.Status);
            c.VBSetBloqueiaBico(ref bico);
            Assert.Equal('B', b.Status);
            c.VBSetAutoLibera(ref bico);
            Assert.Equal("3", bico);
            Assert.Equal('L', b.Status);
            // Locks again so that AutorizaAbast has a locked nozzle to release.
            c.BloquearBico(3);
            Assert.Equal(Error.None, c.AutorizaAbast("3"));
            Assert.Equal('L', b.Status);

            // Refusing locks the nozzle; releasing without limits only unlocks it.
            Assert.Equal(EStatusComando.ComandoProcessadoComSucesso, c.LiberacaoAbastece(3, EAcaoBico.Bloquear_Cartao_NOK, "", ""));
            Assert.Equal('B', b.Status);
            Assert.Equal(EStatusComando.ComandoProcessadoComSucesso, c.LiberacaoAbastece(3, EAcaoBico.Liberar_SemCartao, "", ""));
            Assert.Equal('L', b.Status);
            // Neither the refusal nor the limit-free release records a fueling.
            Assert.Empty(f.Controlador.Abastecimentos);

            // With limits the release is fuelled up to the lower one: 50,00 is 19,238 l, so 10 l wins.
            Assert.Equal(EStatusComando.ComandoProcessadoComSucesso, c.LiberacaoAbastece(3, EAcaoBico.Liberar_Cartao_Ok, "5000", "10"));
            // Money-only release: "1000" is 10,00 with no litre limit. The card number 0x1234 is
            // reported as the eight-digit zero-padded "00001234".
            Assert.Equal(EStatusComando.ComandoProcessadoComSucesso, c.LiberaAbasteceID(3, 0x1234, 'F', 'O', "1000", ""));
            var a = f.Controlador.Abastecimentos;
            // The 10-litre limit won, so 10000 in three decimals; 10 × 2,599 = 25,99, stored as
            // 2599.
            Assert.Equal(10000, a[0].Litros);
            Assert.Equal(2599, a[0].Valor);
            Assert.Equal(1000, a[1].Valor);
            Assert.Equal("00001234", a[1].CartaoFuncionario);
        }

        [Fact]
        public void Presets_ViramAbastecimentos()
        {
            var b = Configure(3, 2599);
            var c = f.NovaComunicacao();
            // Seeded with an error so the Error.None after RefPreset proves the call wrote it.
            Error status = Error.ErroString;

            // "5000" is 50,00; at 2,599 per litre that gives 50 / 2,599 = 19,238 l, asserted as
            // 19238 below.
            Assert.Equal(EStatusComando.ComandoProcessadoComSucesso, c.SetValorAbastecimento(3, "5000"));
            // A litre preset prices the fueling: 20 × 2,599 = 51,98, stored as 5198.
            Assert.Equal(EStatusComando.ComandoProcessadoComSucesso, c.SetLitrosAbastecimento(3, "20"));
            // Money as a double: 12.5 becomes 1250.
            Assert.Equal(Error.None, c.Preset("3", 12.5));
            // Nozzle 03 followed by six value digits, 001000, which is 10,00 or 1000.
            Assert.True(c.SetPreset("03001000"));
            c.RefPreset("3", 20.0, ref status);
            Assert.Equal(Error.None, status);
            // Nozzle 03 followed by 0500, recorded as value 500.
            Assert.Equal(Error.None, c.CobPreset("030500"));

            var a = f.Controlador.Abastecimentos;
            Assert.Equal(new long[] { 5000, 5198, 1250, 1000, 2000, 500 }, a.Select(x => x.Valor).ToArray());
            Assert.Equal(19238, a[0].Litros);
            Assert.Equal(20000, a[1].Litros);
            Assert.All(a, x => Assert.Equal(3, x.Bico));
            // The nozzle totals grow by exactly the sum of the recorded fuelings, in money and in
            // litres.
            Assert.Equal(a.Sum(x => x.Valor), b.EncerranteValor);
            Assert.Equal(a.Sum(x => x.Litros), b.EncerranteLitros);
            // Consecutive fuelings chain: each starts at the litre total where the previous one
            // ended.
            Assert.Equal(a[0].EncerranteFinal, a[1].EncerranteInicial);
        }

        [Fact]
        public void Encerrantes_CrescemComOPreset()
        {
            var b = Configure(3, 2599);
            // 1000000 is 1000,000 l and 250000 is 2500,00 in the implied-decimal units.
            b.EncerranteLitros = 1000000;
            b.EncerranteValor = 250000;
            var c = f.NovaComunicacao();
            // The preset adds 20 l and 51,98, giving 1020,000 l and 2551,98, which every read form
            // below must show.
            c.SetLitrosAbastecimento(3, "20");

            Bico lido = c.GetEncerrantesBico(3);
            Assert.Equal("1020,000", lido.EncerranteLitro);
            Assert.Equal("2551,98", lido.EncerranteValor);
            // 'L' asks for the litre total and '$' for the money total; both are parsed to numbers
            // here.
            Assert.Equal(1020.0, c.ConsultaEncerrante('L', "3").Valor, 3);
            Assert.Equal(2551.98, c.ConsultaEncerrante('$', "3").Valor, 2);
            Assert.Equal("1020,000", c.LeSTEncerrante("L", "3"));
            Assert.Equal("2551,98", c.LeStructEncerrante("$", "3").Encerrante);
            var enc = new Enc { Bico = "3", tipo = "L" };
            c.CobLeEnc(ref enc);
            Assert.Equal("1020,000", enc.valor);
            var bico = new Bico { Numero = 3 };
            // SetEncerrantes fills the Bico's total strings from the controller through the given
            // communication and returns true on success.
            Assert.True(bico.SetEncerrantes(c));
            Assert.Equal("2551,98", bico.EncerranteValor);

            // Another mode is a failure.
            Assert.Equal("FALHA", c.LeSTEncerrante("X", "3"));
            enc.tipo = "X";
            c.CobLeEnc(ref enc);
            Assert.Equal("FALHA", enc.valor);
        }

        [Fact]
        public void PresetDoExemplo_AbasteceOBico1()
        {
            // Exemplo is not given f.NovaComunicacao, yet its fueling is asserted on
            // f.Controlador, so it reaches the same controller.
            Configure(1, 2599);

            Assert.Equal(Error.None, new PellaRia.Exemplo().Preset("1", 100.0));
            var a = Assert.Single(f.Controlador.Abastecimentos);
            Assert.Equal(1, a.Bico);
            // 100.0 becomes 10000; 100 / 2,599 = 38,476 l, stored as 38476.
            Assert.Equal(10000, a.Valor);
            Assert.Equal(38476, a.Litros);
        }

        [Fact]
        public void BicoInexistente_ErroDeParametro()
        {
            // Nozzle 9 is never configured, so every call below targets a missing nozzle.
            var c = f.NovaComunicacao();

            // Each form reports the missing nozzle in its own way: ErroDeParametro for the typed
            // setter, ErroString for Preset, and an exception containing "Bico inexistente." for
            // the typed getters.
            Assert.Equal(EStatusComando.ErroDeParametro, c.SetPrecoBico(9, "1000"));
            Assert.Equal(Error.ErroString, c.Preset("9", 1.0));
            Assert.Contains("Bico inexistente.", Assert.Throws<Exception>(() => c.GetPrecoDoBicoNivel(9, 0)).Message);
            Assert.Contains("Bico inexistente.", Assert.Throws<Exception>(() => c.GetPrecoDoBico(9)).Message);
            Assert.Contains("Bico inexistente.", Assert.Throws<Exception>(() => c.GetEncerrantesBico(9)).Message);
        }

        [Fact]
        public void BicoNaoNumerico_ErroCodBico()
        {
            var b = Configure(3, 2599);
            // Nozzle 0 exists so that a command sent for it would find a nozzle; the empty Log
            // below then shows that no command went out at all.
            Configure(0, 2599);
            var c = f.NovaComunicacao();
            string dados = "?b";
            string bico = "3a";
            // Starts as None so that the ErroCodBico asserted for RefPreset proves the call wrote
            // it.
            Error status = Error.None;

            Assert.Equal(Error.ErroCodBico, c.AlteraPreco("x", 1.0, 3));
            Assert.Equal(Error.ErroCodBico, c.AutoLibera("3a"));
            Assert.Equal(Error.ErroCodBico, c.BloqueiaBico(""));
            Assert.Equal(Error.ErroCodBico, c.Preset("a", 1.0));
            Assert.Equal(Error.ErroCodBico, c.CobAlteraPreco("ab1234"));
            Assert.Equal(Error.ErroCodBico, c.CobPreset("x"));
            Assert.Equal(Error.ErroCodBico, c.CobLePPL(ref dados));
            // "03x0" has a valid nozzle code but an unreadable remainder, so it fails with
            // ErroString rather than ErroCodBico.
            Assert.Equal(Error.ErroString, c.CobPreset("03x0"));
            Assert.Equal("FALHA", c.LeSTEncerrante("L", "x"));
            // LePPL reports a bad nozzle code as price 0.
            Assert.Equal(0, c.LePPL("x"));
            c.RefPreset("x", 1.0, ref status);
            Assert.Equal(Error.ErroCodBico, status);
            // Nothing is sent for nozzle 0 in place of the rejected code.
            c.VBSetAutoLibera(ref bico);
            Assert.Equal("00", bico);
            bico = "3a";
            c.VBSetBloqueiaBico(ref bico);
            Assert.Equal("00", bico);
            // An empty log shows that none of the rejected calls reached the controller, which is
            // why price, status and fuelings stay as configured.
            Assert.Empty(f.Controlador.Log);
            Assert.Equal('L', b.Status);
            Assert.Equal(2599, b.Precos[0]);
            Assert.Empty(f.Controlador.Abastecimentos);
        }

        [Fact]
        public void PresetEmBicoBloqueadoOuSemPreco_ErroNoProcessamento()
        {
            Configure(3, 2599);
            Configure(4, 0);
            var c = f.NovaComunicacao();
            // Nozzle 3 is locked while nozzle 4 has no level-0 price; each preset form must fail
            // on one of them.
            c.BloquearBico(3);

            Assert.Equal(EStatusComando.ErroNoProcessamento, c.SetValorAbastecimento(3, "5000"));
            Assert.Equal(Error.ErroResposta, c.Preset("3", 10.0));
            Assert.Equal(Error.ErroResposta, c.CobPreset("030100"));
            Assert.Equal(EStatusComando.ErroNoProcessamento, c.LiberacaoAbastece(3, EAcaoBico.Liberar_SemCartao, "100", ""));
            // A litre preset cannot be priced without a level-0 price, so it fails instead of
            // recording a fueling.
            Assert.Equal(EStatusComando.ErroNoProcessamento, c.SetLitrosAbastecimento(4, "10"));
            Assert.Empty(f.Controlador.Abastecimentos);
        }
    }
}
