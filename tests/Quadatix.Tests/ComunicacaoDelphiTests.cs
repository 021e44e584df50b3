/*
 * Checks ComunicacaoDelphi created with its parameterless constructor and pointed at the simulated
 * controller through the registry. Calls fail while the registry names a port with no controller,
 * and work once the client sets the fixture's port. The legacy preset and string reads are checked
 * against the fueling that the preset produces. After Dispose, a later call throws
 * NullReferenceException. A nozzle that is not a number is refused with ErroCodBico, and no
 * fueling is recorded.
 */
using System;
using Quadatix.Classes;
using Quadatix.Enumeracoes;
using Quadatix.Stubs;
using Xunit;

namespace Quadatix.Tests
{
    /// <summary>
    /// ComunicacaoDelphi created on its own, as a Delphi or COM client creates it.
    /// </summary>
    [Collection("Concentrador")]
    public class ComunicacaoDelphiTests
    {
        private readonly ConcentradorFixture f;

        public ComunicacaoDelphiTests(ConcentradorFixture f)
        {
            this.f = f;
            f.Reiniciar();
            BicoSimulado bico = new BicoSimulado { Numero = 3, Status = 'L' };
            // Nozzle 3 is free and sells at 4,599 in price level 0; SetPrecoBico later changes
            // this to 5,129.
            bico.Precos[0] = 4599;
            f.Controlador.Bicos[3] = bico;
        }

        [Fact]
        public void ClienteDelphi_ApontaLigacaoUsaConcentradorEDescarta()
        {
            // The registry points nowhere until the client's own call.
            new Comunicacao().SetConfiguracoesNoRegistro(ETipoComunicacao.TCPIP, "", "", "", "127.0.0.1", "1");
            ComunicacaoDelphi delphi = new ComunicacaoDelphi();
            // Without a link the preset's own failure reaches the caller.
            Error semLigacao = Error.None;
            Assert.Contains("Erro:", Assert.Throws<Exception>(() => delphi.RefPreset("3", 10.0, ref semLigacao)).Message);
            // Only now does the registry name the fixture's port, and the call reports success
            // with true.
            Assert.True(delphi.SetConfiguracoesNoRegistro(ETipoComunicacao.TCPIP, "", "", "", "127.0.0.1", f.Porta.ToString()));

            // A call that builds its own frame.
            string status = delphi.LeStatusTodosBicos();
            Assert.Equal(100, status.Length);
            Assert.Contains("L", status);

            // Calls handed on to its Comunicacao.
            Assert.Equal(EStatusComando.ComandoProcessadoComSucesso, delphi.SetPrecoBico(3, "5129"));
            // Price "5129" is read back as 5,129.
            Assert.Equal(5.129, delphi.GetPrecoDoBico(3).ValorPorLitro, 3);

            // The legacy string forms over a fueling of 51,29 at 5,129: 10 litres.
            Assert.Equal(Error.None, delphi.Preset("3", 51.29));
            string registro = delphi.LeStringAbVB();
            Assert.Equal(32, registro.Length);
            // 51,29 at 5,129 is 10,000 L: "005129" + "010000" + "5129" + "03" + "0000" + nozzle
            // "03".
            Assert.Equal("005129" + "010000" + "5129" + "03" + "0000" + "03", registro.Substring(0, 24));
            string dados = string.Empty;
            Assert.Equal(registro, delphi.LeStringAb(ref dados));
            Assert.Equal(registro, dados);
            // LeStRegistro takes the address of the stored record, read here from the controller.
            Assert.Equal(registro, delphi.LeStRegistro(f.Controlador.Abastecimentos[0].Endereco));
            // With its comma and leading zeros removed, nozzle 3's litre total reads 10000, that
            // is 10,000 L in thousandths.
            Assert.Equal("10000", delphi.LeSTEncerrante("L", "3").Replace(",", "").TrimStart('0'));
            Error erro = Error.ErroString;
            delphi.RefPreset("3", 50.0, ref erro);
            // The second preset of 50,0 is stored in cents as 5000.
            Assert.Equal(5000, f.Controlador.Abastecimentos[1].Valor);

            delphi.Dispose();
            Assert.Throws<NullReferenceException>(() => delphi.TestarComunicacao());
        }

        [Fact]
        public void ClienteDelphi_BicoQueNaoEhNumero()
        {
            ComunicacaoDelphi delphi = new ComunicacaoDelphi();
            // "3a" is refused as a nozzle code, and the string read gives "FALHA".
            Assert.Equal(Error.ErroCodBico, delphi.Preset("3a", 10.0));
            Assert.Equal("FALHA", delphi.LeSTEncerrante("L", "x"));
            Error erro = Error.None;
            delphi.RefPreset("3a", 10.0, ref erro);
            // RefPreset reports the same refusal through its ref argument, and no fueling reaches
            // the controller.
            Assert.Equal(Error.ErroCodBico, erro);
            Assert.Empty(f.Controlador.Abastecimentos);
        }
    }
}
