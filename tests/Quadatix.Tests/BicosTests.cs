/*
 * Checks the nozzle commands of the communication object against the simulated controller, reset
 * before each test. A nozzle configuration is written and read back field by field, and the status
 * reads are checked for how they decode the controller's letters, prices and card types. The
 * legacy forms are shown to give the same statuses and busy-nozzle volumes under different
 * indexing and text layouts. The last tests cover a nozzle that does not exist or has no
 * configuration, and a controller whose command table lacks the nozzle commands.
 */
using System.Collections.Generic;
using Quadatix.Classes;
using Quadatix.Enumeracoes;
using Quadatix.Estruturas_de_Dados;
using Quadatix.Stubs;
using Xunit;

namespace Quadatix.Tests
{
    [Collection("Concentrador")]
    public class BicosTests
    {
        readonly ConcentradorFixture f;

        public BicosTests(ConcentradorFixture f)
        {
            this.f = f;
            // The shared controller keeps nozzles across tests, so they are cleared here before
            // each test.
            f.Reiniciar();
        }

        static Bico NovoBico(int numero, int slot)
        {
            // Fills every field that the round-trip test compares with a value, so a field that is
            // lost or moved shows up in the comparison.
            return new Bico { Numero = numero, Slot = slot, Canal = 2, Modelo = (char)0xA2, Modo = 'A', VirgulaPU = 3,
                              EnderecoLogico = 4, PosicaoFisica = 5, PosicaoLogica = 1, Template = "Gilbarco_Legacy_1" };
        }

        void Status(int numero, char status, double litros = 0)
        {
            // Replaces the controller's whole entry for that number, so any configuration set
            // earlier on that nozzle is dropped.
            f.Controlador.Bicos[numero] = new BicoSimulado { Numero = numero, Status = status, LitrosNaBomba = litros };
        }

        [Fact]
        public void SetConfiguracaoBico_LidoDeVolta()
        {
            var c = f.NovaComunicacao();
            Assert.Equal(EStatusComando.ComandoProcessadoComSucesso, c.SetConfiguracaoBico(NovoBico(3, 1)));

            var b = c.GetConfiguracaoBico(3);
            Assert.Equal(new object[] { 3, 1, 2, (char)0xA2, 'A', 3, 4, 5, 1, "Gilbarco_Legacy_1" },
                         new object[] { b.Numero, b.Slot, b.Canal, b.Modelo, b.Modo, b.VirgulaPU, b.EnderecoLogico, b.PosicaoFisica, b.PosicaoLogica, b.Template });
            // The plain configuration call leaves the controller's nozzle without a reader, unlike
            // SetConfiguracaoBicoComLeitor below.
            Assert.False(f.Controlador.Bicos[3].ComLeitor);
        }

        [Fact]
        public void SetConfiguracaoBicoComLeitor_LidoDeVolta()
        {
            var c = f.NovaComunicacao();
            var bico = NovoBico(3, 0);
            bico.LeitorDeCartao.IDCPU = 7;
            bico.LeitorDeCartao.PortaCPU = 2;
            Assert.Equal(EStatusComando.ComandoProcessadoComSucesso, c.SetConfiguracaoBicoComLeitor(bico));

            var b = c.GetConfiguracaoBicoComLeitor(3);
            Assert.Equal("Gilbarco_Legacy_1", b.Template);
            Assert.Equal(7, b.LeitorDeCartao.IDCPU);
            Assert.Equal(2, b.LeitorDeCartao.PortaCPU);
            Assert.True(f.Controlador.Bicos[3].ComLeitor);
        }

        [Fact]
        public void ApagarConfiguracao_ApagaTodosOsBicos()
        {
            var c = f.NovaComunicacao();
            c.SetConfiguracaoBico(NovoBico(3, 0));

            Assert.True(c.ApagarConfiguracao());
            Assert.Empty(f.Controlador.Bicos);
            Assert.Null(c.GetConfiguracaoBico(3));
        }

        [Fact]
        public void GetStatusBico_StatusValoresECartao()
        {
            f.Controlador.Bicos[3] = new BicoSimulado { Numero = 3, Status = 'O', ComLeitor = true, Cartao = "1A2B3C4D",
                                                        ValorNaBomba = 12.34, LitrosNaBomba = 2.345, Precos = { { 0, 5459 } } };
            // The controller's reader type 'c' is decoded as a client card.
            f.Controlador.TipoCartaoNoLeitor = 'c';

            var b = f.NovaComunicacao().GetStatusBico(3);

            Assert.Equal(EStatusBico.Ocupado, b.Status);
            Assert.Equal(ELeitorStatus.ComunicacaoOk, b.LeitorStatus);
            Assert.Equal("1A2B3C4D", b.Cartao.Codigo);
            Assert.Equal(ETipoCartao.Cliente, b.Cartao.Tipo);
            Assert.Equal(12.34, b.ValorNaBomba, 6);
            Assert.Equal(2.345, b.LitrosNaBomba, 6);
            // Price 5459 with three decimal places is read as 5,459.
            Assert.Equal(5.459, b.ValorPorLitro, 6);
            Assert.Equal(3, b.VirgulaPU);
        }

        [Fact]
        public void LeStatusTodosBicos_UmaLetraPorBico()
        {
            Status(1, 'L');
            Status(2, 'E');

            string s = f.NovaComunicacao().LeStatusTodosBicos();

            // One letter for each of 100 positions: nozzles 1 and 2 give their own letters, nozzle
            // 3, which is not configured, gives 'f', and the last position gives 'p'.
            Assert.Equal(100, s.Length);
            Assert.Equal("LEf", s.Substring(0, 3));
            Assert.Equal('p', s[99]);
        }

        [Fact]
        public void StatusLegados_DeTodosOsBicos()
        {
            Status(1, 'L');
            Status(2, 'O');
            Status(3, 'S');
            var c = f.NovaComunicacao();

            // LeStatus and LeStatusVB put nozzle i + 1 at i; LeStStatus and LeStStatus2 nozzle i.
            MultiStatus m = c.LeStatus();
            // Letters decode as 'L' Livre, 'O' Bloqueada, 'S' SolicitaLib, and the unconfigured
            // nozzle 4 as Falha.
            Assert.Equal(new[] { StOptions.Livre, StOptions.Bloqueada, StOptions.SolicitaLib, StOptions.Falha },
                         new[] { m.Status[0], m.Status[1], m.Status[2], m.Status[3] });
            Assert.Equal(new[] { "Livre", "Bloqueada", "SolicitaLib", "Falha" }, new List<string>(c.LeStatusVB().Posição).GetRange(0, 4));

            string st = c.LeStStatus().Value;
            Assert.Equal(100, st.Length);
            // Here position 0 is nozzle 0: 'F', then 'L', 'O' shown as 'A', 'S' shown as 'E', and
            // 'F' for nozzle 4.
            Assert.Equal("FLAEF", st.Substring(0, 5));
            Assert.Equal("S" + st, c.LeStStatus2());
        }

        [Fact]
        public void Visualizacao_BicosOcupados()
        {
            Status(1, 'L');
            Status(7, 'O', 3.2);
            var c = f.NovaComunicacao();

            string dados = null;
            // Only busy nozzles are listed: nozzle "07" with 3,2 L written as six digits with
            // three decimals, "003200"; the free nozzle 1 is left out.
            Assert.Equal("07003200", c.STVisualizacao(ref dados));
            Assert.Equal("07003200", dados);

            OnLine on = c.LeVisualizacao();
            // Arrays are indexed by nozzle number; configured nozzles carry their two-digit number
            // and positions without a nozzle carry "00".
            Assert.Equal(new[] { "00", "01", "00", "07" }, new[] { on.Bico[0], on.Bico[1], on.Bico[2], on.Bico[7] });
            Assert.Equal(3.2, on.Litragem[7], 6);

            VBOnline vb = c.VBLeVisualizacao();
            Assert.Equal("07", vb.Bico[7]);
            Assert.Equal(3.2, vb.Volumne[7], 6);

            var vis = new visualizacao();
            c.CobLeVis(ref vis);
            Assert.Equal("07003200", vis.stfull);

            Assert.Equal("07003200", c.LePart('V'));
            // The 'S' part starts at nozzle 1: 'L', 'f' for nozzles 2 to 6, then 'O' for nozzle 7;
            // an unknown letter gives an empty string.
            Assert.Equal("LfffffO", c.LePart('S').Substring(0, 7));
            Assert.Equal(string.Empty, c.LePart('X'));
        }

        [Fact]
        public void Exemplo_GetStatusBico()
        {
            var exemplo = new PellaRia.Exemplo();
            // The example configures nozzle 1 on the controller, and the card is set only
            // afterwards because that call replaces the nozzle's entry.
            exemplo.SetConfiguracaoBicoTest();
            f.Controlador.Bicos[1].Cartao = "0A0B0C0D";

            var b = exemplo.GetStatusBico(1);

            Assert.Equal(EStatusBico.Livre, b.Status);
            Assert.Equal("0A0B0C0D", b.Cartao.Codigo);
            Assert.Equal("Gilbarco_Legacy_1", f.Controlador.Bicos[1].Template);
        }

        [Fact]
        public void Exemplo_GetStatusTodosBicos()
        {
            var exemplo = new PellaRia.Exemplo();
            exemplo.SetConfiguracaoBicoTest();

            string s = exemplo.GetStatusTodosBicos();

            Assert.Equal(100, s.Length);
            Assert.Equal("Lf", s.Substring(0, 2));
        }

        [Fact]
        public void BicoDesconhecido_InexistenteOuSemConfiguracao()
        {
            var c = f.NovaComunicacao();

            // Nozzle 0 is reported as not existing, with an empty card code rather than a null
            // card.
            var inexistente = c.GetStatusBico(0);
            Assert.Equal(EStatusBico.Inexistente, inexistente.Status);
            Assert.Equal(string.Empty, inexistente.Cartao.Codigo);

            var semConfiguracao = c.GetStatusBico(5);
            Assert.Equal(EStatusBico.SemConfiguracao, semConfiguracao.Status);
            // An unconfigured nozzle keeps its number in the status, while both configuration
            // reads give null.
            Assert.Equal(5, semConfiguracao.Numero);

            Assert.Null(c.GetConfiguracaoBico(5));
            Assert.Null(c.GetConfiguracaoBicoComLeitor(5));
        }

        [Fact]
        public void SemResposta_NuloOuErroNoProcessamento()
        {
            // With these commands gone the controller gives no answer: the write reports
            // ErroNoProcessamento, the reads give null and the erase gives false.
            foreach (var letras in new[] { "CB", "LB", "AC", "SB" })
                f.Controlador.Comandos.Remove(letras);
            var c = f.NovaComunicacao();

            Assert.Equal(EStatusComando.ErroNoProcessamento, c.SetConfiguracaoBico(NovoBico(3, 0)));
            Assert.Null(c.GetConfiguracaoBico(3));
            Assert.False(c.ApagarConfiguracao());
            Assert.Null(c.GetStatusBico(3));
        }
    }
}
