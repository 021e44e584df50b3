/*
 * Checks how fueling records held in the simulated controller's memory come back through a fresh
 * communication object. Each test stores records through Adicione as integers (cents, thousandths
 * of a litre, thousandths per litre) and compares the decimals, totals, card codes and statuses
 * the reads decode from them. The status character of a stored record follows the read cycle as
 * asserted here: '?' as added, '=' after a confirmation without erase and '<' after one with
 * erase. The next erasing read moves past a '<' record. The older string and structure reads are
 * checked against these same records.
 */
using System;
using System.Linq;
using Quadatix.Classes;
using Quadatix.Enumeracoes;
using Quadatix.Estruturas_de_Dados;
using Quadatix.Stubs;
using Xunit;

namespace Quadatix.Tests
{
    /// <summary>
    /// In xUnit, classes of one collection share a single ConcentradorFixture and do not run in
    /// parallel, so only one test at a time touches the controller's memory.
    /// </summary>
    [Collection("Concentrador")]
    public class AbastecimentosTests
    {
        private readonly ConcentradorFixture f;

        public AbastecimentosTests(ConcentradorFixture f)
        {
            this.f = f;
            // xUnit runs the constructor before every test, and the fixture is shared, so the
            // controller must be reset here or records from an earlier test would shift the
            // addresses asserted below.
            f.Reiniciar();
        }

        /// <summary>
        /// A fueling of R$ 12,34 for 2,683 L at 4,599 on nozzle 1, between totals 1000,000 and
        /// 1002,683 L, the n-th in memory.
        /// </summary>
        private AbastecimentoSimulado Adicione(int n = 1)
        {
            var a = new AbastecimentoSimulado
            {
                Endereco = f.Controlador.ProximoEndereco++, Bico = 1, Valor = 1234 * n, Litros = 2683, PrecoUnitario = 4599,
                EncerranteInicial = 1000000, EncerranteFinal = 1002683, EncerranteValor = 501234, Data = new DateTime(2024, 3, 5, 9, 7, 30),
                CartaoFuncionario = "1A2B3C4D", CartaoMotorista = "00FF0001", Tempo = 125
            };
            f.Controlador.Abastecimentos.Add(a);
            return a;
        }

        [Fact]
        public void GetLeituraDeAbastecimento_ConfirmadoPassaAoProximo()
        {
            Adicione();
            Adicione(2);
            // Channel 2 is set on the controller's nozzle 1 so that the read is shown to take
            // Bico.Canal from the nozzle configuration rather than from the fueling record.
            f.Controlador.Bicos[1] = new BicoSimulado { Numero = 1, Canal = 2 };
            var com = f.NovaComunicacao();

            Abastecimento a = com.GetLeituraDeAbastecimento();
            Assert.Equal("0001", a.Endereco);
            // Address 1 travels as four bytes with the low byte last; the confirmation below needs
            // these bytes to name the record.
            Assert.Equal(new byte[] { 0, 0, 0, 1 }, a.EnderecoBytes);
            Assert.Equal(EStatusAbastecimento.ValidoNaoApagado, a.Status);
            Assert.Equal(1, a.Bico.Numero);
            Assert.Equal(2, a.Bico.Canal);
            Assert.Equal(new DateTime(2024, 3, 5, 9, 7, 30), a.DataHora);
            // The integer fields are scaled down: 1234 gives 12,34, 2683 gives 2,683 L, price 4599
            // gives 4,599 with three places, and total 1002683 gives 1002,683 L.
            Assert.Equal(12.34, a.ValorAbastecido, 6);
            Assert.Equal(2.683, a.LitrosAbastecidos, 6);
            Assert.Equal(4.599, a.ValorPorLitro, 6);
            Assert.Equal(3, a.CasaDecimalValorPorLitro);
            Assert.Equal(1002.683, double.Parse(a.Bico.EncerranteLitro), 6);
            // The plain read carries only the final total; the PAF-ECF read in the next test also
            // fills the initial total.
            Assert.Null(a.Bico.EncerranteLitroInicial);
            Assert.Equal("1A2B3C4D", a.CartaoFuncionario.Codigo);
            Assert.Equal("1A2B3C4D", a.CartaoFuncionario.Endereco);
            Assert.Equal("00FF0001", a.CartaoMotorista.Codigo);
            // A card that is absent still gives a Cartao object, with an empty code rather than
            // null.
            Assert.Equal("", a.CartaoCliente.Codigo);
            Assert.Equal(125, a.TempoDeAbastecimento);

            a = com.SetConfirmacaoLeituraAbastecimento(a);
            Assert.Equal(EStatusConfirmacaoLeitura.Incrementado, a.StatusConfirmacaoLeitura);
            Assert.Equal(EStatusAbastecimento.ValidoApagado, a.Status);
            // Confirming with erase marks the stored record '<', so the next erasing read moves on
            // to address 0002.
            Assert.Equal('<', f.Controlador.Abastecimentos[0].Status);
            Assert.Equal("0002", com.GetLeituraDeAbastecimento().Endereco);
        }

        [Fact]
        public void GetLeituraDeAbastecimentoPAFECF_TrazEncerrantes()
        {
            Adicione();
            Abastecimento a = f.NovaComunicacao().GetLeituraDeAbastecimentoPAFECF();

            Assert.Equal(1000.0, double.Parse(a.Bico.EncerranteLitroInicial), 6);
            Assert.Equal(1002.683, double.Parse(a.Bico.EncerranteLitro), 6);
            // EncerranteValor 501234 is read in cents: 5012,34.
            Assert.Equal(5012.34, double.Parse(a.Bico.EncerranteValor), 6);
            Assert.Equal(12.34, a.ValorAbastecido, 6);
        }

        [Fact]
        public void GetLeituraDeAbastecimentoPT_TrazID()
        {
            Adicione();
            // The PT read takes its ID from IDsAbastecimentos keyed by the record's address, here
            // 1.
            f.Controlador.IDsAbastecimentos[1] = 4321;
            Abastecimento a = f.NovaComunicacao().GetLeituraDeAbastecimentoPT();

            Assert.Equal("4321", a.ID);
            Assert.Equal("0001", a.Endereco);
            Assert.Equal(2.683, a.LitrosAbastecidos, 6);
        }

        [Fact]
        public void GetLeituraDeAbastecimentoSemApagar_ConfirmadoFicaNaMemoria()
        {
            Adicione();
            Adicione(2);
            var com = f.NovaComunicacao();

            Abastecimento a = com.SetConfirmacaoLeituraAbastecimentoSemApagar(com.GetLeituraDeAbastecimentoSemApagar());
            Assert.Equal(EStatusConfirmacaoLeitura.Incrementado, a.StatusConfirmacaoLeitura);
            Assert.Equal(EStatusAbastecimento.ValidoLidoNaoApagado, a.Status);
            // Confirming without erase marks the stored record '=' rather than '<'.
            Assert.Equal('=', f.Controlador.Abastecimentos[0].Status);

            // The read-only flow goes on to the next; the erasing read still gives the first.
            Assert.Equal("0002", com.GetLeituraDeAbastecimentoSemApagar().Endereco);
            a = com.GetLeituraDeAbastecimento();
            Assert.Equal("0001", a.Endereco);
            // The erasing read still returns the record marked '=', and reports it as read but not
            // erased.
            Assert.Equal(EStatusAbastecimento.ValidoLidoNaoApagado, a.Status);
        }

        [Fact]
        public void GetPrimeiroAbastecimentoNaoApagadoParaEnvio_PulaApagados()
        {
            // Adicione returns the stored record so its status can be set at once: the first is
            // marked erased and the second read but not erased.
            Adicione().Status = '<';
            Adicione().Status = '=';
            var com = f.NovaComunicacao();

            // Only '<' counts as erased here, so the '=' record at 0002 is returned, and an empty
            // string follows once every record is marked '<'.
            Assert.Equal("0002", com.GetPrimeiroAbastecimentoNaoApagadoParaEnvio());
            f.Controlador.Abastecimentos[1].Status = '<';
            Assert.Equal("", com.GetPrimeiroAbastecimentoNaoApagadoParaEnvio());
        }

        [Fact]
        public void GetMemoriaDeAbastecimentos_LeApagadoPeloEndereco()
        {
            Adicione().Status = '<';
            Adicione(2);
            var com = f.NovaComunicacao();

            // Reading by address also returns records already erased, with their initial total.
            Abastecimento a = com.GetMemoriaDeAbastecimentos("0001");
            Assert.Equal(EStatusAbastecimento.ValidoApagado, a.Status);
            Assert.Equal(12.34, a.ValorAbastecido, 6);
            Assert.Equal(1000.0, double.Parse(a.Bico.EncerranteLitroInicial), 6);
            // The address may be given without leading zeros; "2" finds record 2 (24,68), while an
            // address not in memory gives null.
            Assert.Equal(24.68, com.GetMemoriaDeAbastecimentos("2").ValorAbastecido, 6);
            Assert.Null(com.GetMemoriaDeAbastecimentos("0003"));
        }

        [Fact]
        public void ApagarAbastecimentos_EsvaziaMemoria()
        {
            Adicione();
            var com = f.NovaComunicacao();

            // After the memory is emptied, the erasing read gives null instead of a record.
            Assert.True(com.ApagarAbastecimentos());
            Assert.Empty(f.Controlador.Abastecimentos);
            Assert.Null(com.GetLeituraDeAbastecimento());
        }

        [Fact]
        public void LeStReduzida_FormasEmTextoDoMesmoRegistro()
        {
            var a = Adicione();
            a.Valor = 5000;
            a.PrecoUnitario = 4590;
            var com = f.NovaComunicacao();

            // Value 6, litres 6, price 4, places 2, "0000", nozzle, day, hour, minute, check.
            string reduzida = com.LeStReduzida();
            // Worked from the record: "005000" + "002683" + "4590" + "03" + "0000" + nozzle "01" +
            // day "05", hour "09", minute "07" make 30 characters, and the last two are the check.
            Assert.Equal(32, reduzida.Length);
            Assert.Equal("005000" + "002683" + "4590", reduzida.Substring(0, 16));
            Assert.Equal("03" + "0000" + "01050907", reduzida.Substring(16, 14));

            // None of them confirms, so all give the same record.
            string dados = null;
            var x = new Retorno2();
            com.LeStringX(ref x);
            Assert.Equal(reduzida, com.LeStringAb(ref dados));
            Assert.Equal(reduzida, dados);
            Assert.Equal(reduzida, com.LeStringAbVB());
            Assert.Equal(reduzida, x.Value);
            // LeStRegistro reads by address, here the record at address 1.
            Assert.Equal(reduzida, com.LeStRegistro(1));

            f.Controlador.Abastecimentos.Clear();
            com.LeStringX(ref x);
            // With an empty memory the string reads give "0", while LeStringX leaves an empty
            // Value.
            Assert.Equal("0", com.LeStReduzida());
            Assert.Equal("0", com.LeStRegistro(1));
            Assert.Equal("", x.Value);
        }

        [Fact]
        public void LeAbastecimento_FormasEmEstrutura()
        {
            for (int n = 1; n <= 5; n++) Adicione(n);
            f.Controlador.IDsAbastecimentos[5] = 77;
            var com = f.NovaComunicacao();

            // LeAbFix and LeRegistro leave the record in memory.
            Assert.Equal(1, com.LeAbFix().registro);
            // A second LeAbFix still gives record 1, which shows that it leaves the record in
            // memory.
            abast fixo = com.LeAbFix();
            Assert.True(fixo.value);
            Assert.Equal(1, fixo.registro);
            Assert.Equal(12.34, fixo.total_dinheiro, 6);
            Assert.Equal(2.683, fixo.total_litros, 6);
            Assert.Equal(4.599, fixo.PU, 6);
            Assert.Equal(1002.683, fixo.encerrante, 6);
            // Tempo 125 seconds is shown as "00:02:05".
            Assert.Equal("00:02:05", fixo.tempo);
            Assert.Equal(24.68, com.LeRegistro(2).total_dinheiro, 6);

            // The others confirm with erase, one record each.
            Assert.Equal(1, com.LeAbastecimento().registro);
            Assert.Equal(24.68, com.VBLeAbastecimento().total_dinheiro, 6);
            var st = new Abast2();
            com.LeStructSt(ref st);
            // The St forms carry numbers as text: record 3 and 37,02 = 3 × 12,34.
            Assert.Equal("3", st.registro);
            Assert.Equal(37.02, double.Parse(st.total_dinheiro), 6);
            com.CobLeStructSt(ref st);
            Assert.Equal("4", st.registro);
            var id = new Abast3();
            com.CobLeStructIDSt(ref id);
            Assert.Equal("5", id.registro);
            // The ID read gives record 5 the 77 set above in IDsAbastecimentos.
            Assert.Equal("77", id.id);
            Assert.Equal(1002.683, double.Parse(id.encerrante), 6);
            // All five reads above confirmed with erase, one record each, so every stored record
            // is now '<'.
            Assert.True(f.Controlador.Abastecimentos.All(a => a.Status == '<'));

            Assert.False(com.LeAbastecimento().value);
            Assert.False(com.VBLeAbastecimento().value);
            com.CobLeStructSt(ref st);
            // With nothing left to read, the text form reports failure as bool.FalseString,
            // "False".
            Assert.Equal(bool.FalseString, st.value);
        }

        [Fact]
        public void GetAbsPAFECF_Exemplo_LeOPreset()
        {
            // Nozzle 1 starts at a total of 1000,000 L and sells at 4,599 in price level 0; nozzle
            // 2 sells at 5,000.
            f.Controlador.Bicos[1] = new BicoSimulado { Numero = 1, EncerranteLitros = 1000000, Precos = { { 0, 4599 } } };
            f.Controlador.Bicos[2] = new BicoSimulado { Numero = 2, Precos = { { 0, 5000 } } };
            var com = f.NovaComunicacao();
            // Presets are given in cents: "5000" is R$ 50,00 on nozzle 1 and "2000" is R$ 20,00 on
            // nozzle 2, and the controller records a fueling for each.
            Assert.Equal(EStatusComando.ComandoProcessadoComSucesso, com.SetValorAbastecimento(1, "5000"));
            Assert.Equal(EStatusComando.ComandoProcessadoComSucesso, com.SetValorAbastecimento(2, "2000"));

            // R$ 50,00 at 4,599 are 10,872 L.
            Abastecimento a = new PellaRia.Exemplo().GetAbsPAFECF();
            Assert.Equal(1, a.Bico.Numero);
            Assert.Equal("0001", a.Endereco);
            Assert.Equal(50.0, a.ValorAbastecido, 6);
            Assert.Equal(10.872, a.LitrosAbastecidos, 6);
            Assert.Equal(4.599, a.ValorPorLitro, 6);
            Assert.Equal(1000.0, double.Parse(a.Bico.EncerranteLitroInicial), 6);
            // The final total is the initial 1000,000 plus the 10,872 L sold.
            Assert.Equal(1010.872, double.Parse(a.Bico.EncerranteLitro), 6);

            a = com.GetMemoriaDeAbastecimentos("0002");
            Assert.Equal(2, a.Bico.Numero);
            // R$ 20,00 at 5,000 gives 4,000 L on the second record.
            Assert.Equal(4.0, a.LitrosAbastecidos, 6);
        }

        [Fact]
        public void GetAbsPAFECF_SemAbastecimento_Nulo()
        {
            // Home then shows "Nenhum abastecimento.".
            Assert.Null(new PellaRia.Exemplo().GetAbsPAFECF());
        }

        [Fact]
        public void SetConfirmacaoLeituraAbastecimento_EnderecoInexistente()
        {
            Adicione();
            var com = f.NovaComunicacao();
            // Address 11458 is not in memory, which holds only record 1.
            var a = new Abastecimento { Endereco = "11458", EnderecoBytes = new Operacoes.Classes.Operacao().LongTo4BytesRepresentation(11458) };

            a = com.SetConfirmacaoLeituraAbastecimento(a);
            Assert.Equal(EStatusConfirmacaoLeitura.IDInexistente, a.StatusConfirmacaoLeitura);
            Assert.NotEqual(EStatusAbastecimento.ValidoApagado, a.Status);
            Assert.Equal(EStatusConfirmacaoLeitura.IDInexistente, com.SetConfirmacaoLeituraAbastecimentoSemApagar(a).StatusConfirmacaoLeitura);
            // A confirmation of an address that does not exist changes no stored record, so record
            // 1 keeps the '?' it had when added.
            Assert.Equal('?', f.Controlador.Abastecimentos[0].Status);
        }
    }
}
