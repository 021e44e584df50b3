/*
 * Checks card registration on the simulated controller through the communication object, starting
 * each test from an empty controller. Cards are written by type and read back by address, by code
 * and as whole lists per type, with or without a name and level. As asserted here, addresses are
 * given in registration order within each type and come back without leading zeros, and codes come
 * back in upper case. Deletion works by code, by address, by type and for every type. Names are
 * cut to ten characters, and lists longer than one controller batch come back whole and in order.
 */
using System;
using System.Linq;
using Quadatix.Classes;
using Quadatix.Enumeracoes;
using Xunit;

namespace Quadatix.Tests
{
    [Collection("Concentrador")]
    public class CartoesTests
    {
        private const EStatusComando Sucesso = EStatusComando.ComandoProcessadoComSucesso;
        private readonly ConcentradorFixture f;

        public CartoesTests(ConcentradorFixture f)
        {
            this.f = f;
            f.Reiniciar();
        }

        private static string Codigo(int i)
        {
            // Eight upper-case hex digits: i = 1 gives "1A000001" and i = 9 gives "1A000009", so
            // the order of the codes matches the order of registration.
            return (0x1A000000 + i).ToString("X8");
        }

        [Fact]
        public void SetCadastroDeCartao_LidoPorEnderecoEPorCodigo()
        {
            var com = f.NovaComunicacao();
            Assert.Equal(Sucesso, com.SetCadastroDeCartao(ETipoCartao.Cliente, "14121634"));
            // The second card of this type takes address 2, and its lower-case code is read back
            // in upper case below.
            Assert.Equal(Sucesso, com.SetCadastroDeCartao(ETipoCartao.Cliente, "0a0b0c0d"));

            Cartao porEndereco = com.GetCadastroDeCartao(ETipoCartao.Cliente, "1");
            Assert.Equal("14121634", porEndereco.Codigo);
            Assert.Equal("1", porEndereco.Endereco);
            Assert.Equal(ETipoCartao.Cliente, porEndereco.Tipo);

            Cartao porCodigo = com.GetCadastroDeCartao("0A0B0C0D", ETipoCartao.Cliente);
            Assert.Equal("0A0B0C0D", porCodigo.Codigo);
            Assert.Equal("2", porCodigo.Endereco);

            // A free address, an unknown code and a code of another type give null.
            Assert.Null(com.GetCadastroDeCartao(ETipoCartao.Cliente, "3"));
            Assert.Null(com.GetCadastroDeCartao("99999999", ETipoCartao.Cliente));
            Assert.Null(com.GetCadastroDeCartao("14121634", ETipoCartao.Motorista));
        }

        [Fact]
        public void GetArquivoCartoes_ListaOsCartoesDoTipo()
        {
            var com = f.NovaComunicacao();
            for (int i = 1; i <= 3; i++)
                com.SetCadastroDeCartao(ETipoCartao.Funcionario, Codigo(i));
            com.SetCadastroDeCartao(ETipoCartao.Veiculo, Codigo(9));

            var cartoes = com.GetArquivoCartoes(ETipoCartao.Funcionario);

            // Only the three Funcionario cards are listed, in registration order; the Veiculo card
            // is left out.
            Assert.Equal(new[] { Codigo(1), Codigo(2), Codigo(3) }, cartoes.Select(c => c.Codigo));
            Assert.Equal(new[] { "1", "2", "3" }, cartoes.Select(c => c.Endereco));
            Assert.All(cartoes, c => Assert.Equal(ETipoCartao.Funcionario, c.Tipo));
        }

        [Fact]
        public void DeletaRegistroDeCartao_PorCodigoPorEnderecoEPorTipo()
        {
            var com = f.NovaComunicacao();
            for (int i = 1; i <= 3; i++)
                com.SetCadastroDeCartao(ETipoCartao.Funcionario, Codigo(i));
            com.SetCadastroDeCartao(ETipoCartao.Cliente, Codigo(4));
            com.SetCadastroDeCartao(ETipoCartao.Motorista, Codigo(5));

            Assert.Equal(Sucesso, com.DeletaRegistroDeCartao(Codigo(1), ETipoCartao.Funcionario));
            Assert.Null(com.GetCadastroDeCartao(Codigo(1), ETipoCartao.Funcionario));
            // Deleting by address removes card 2 without renumbering the others, so only Codigo(3)
            // remains listed.
            Assert.Equal(Sucesso, com.DeletaRegistroDeCartao(ETipoCartao.Funcionario, "2"));
            Assert.Null(com.GetCadastroDeCartao(ETipoCartao.Funcionario, "2"));
            Assert.Equal(new[] { Codigo(3) }, com.GetArquivoCartoes(ETipoCartao.Funcionario).Select(c => c.Codigo));

            // All of one type, then every type.
            Assert.Equal(Sucesso, com.DeletaRegistroDeCartao(ETipoCartao.Funcionario));
            Assert.Empty(com.GetArquivoCartoes(ETipoCartao.Funcionario));
            // Deleting one type leaves the other types' cards in place.
            Assert.Single(com.GetArquivoCartoes(ETipoCartao.Cliente));
            Assert.Equal(Sucesso, com.DeletaRegistroDeCartao(ETipoCartao.TODOS));
            Assert.Empty(com.GetArquivoCartoes(ETipoCartao.Cliente));
            Assert.Empty(com.GetArquivoCartoes(ETipoCartao.Motorista));
        }

        [Fact]
        public void SetCadastroDeCartaoComNome_LidoEListado()
        {
            var com = f.NovaComunicacao();
            Assert.Equal(Sucesso, com.SetCadastroDeCartaoComNome(ETipoCartao.Motorista, "00C0FFEE", "JOSE"));
            Assert.Equal(Sucesso, com.SetCadastroDeCartaoComNome(ETipoCartao.Motorista, "00BEEF00", "MARIA"));

            // The named read by address returns both the name and the code stored at address 2.
            Cartao cartao = com.GetCadastroDeCartaoComNome(ETipoCartao.Motorista, "2");
            Assert.Equal("00BEEF00", cartao.Codigo);
            Assert.Equal("MARIA", cartao.Nome);
            Assert.Equal("2", cartao.Endereco);
            Assert.Null(com.GetCadastroDeCartaoComNome(ETipoCartao.Motorista, "3"));

            var cartoes = com.GetArquivoCartoesComNome(ETipoCartao.Motorista);
            // The named list keeps registration order, with addresses 1 and 2.
            Assert.Equal(new[] { "JOSE", "MARIA" }, cartoes.Select(c => c.Nome));
            Assert.Equal(new[] { "00C0FFEE", "00BEEF00" }, cartoes.Select(c => c.Codigo));
            Assert.Equal(new[] { "1", "2" }, cartoes.Select(c => c.Endereco));
        }

        [Fact]
        public void SetCadastroDeCartaoComNomeNivel_LidoDeVolta()
        {
            var com = f.NovaComunicacao();
            Assert.Equal(Sucesso, com.SetCadastroDeCartaoComNomeNivel(ETipoCartao.Desconto, "12345678", "OURO", 3));

            Cartao cartao = com.GetCadastroCartaoNomeNivel(ETipoCartao.Desconto, "1");
            Assert.Equal("12345678", cartao.Codigo);
            Assert.Equal("OURO", cartao.Nome);
            // The level is read back as 3, together with the name and the type.
            Assert.Equal(3, cartao.Nivel);
            Assert.Equal(ETipoCartao.Desconto, cartao.Tipo);
            Assert.Null(com.GetCadastroCartaoNomeNivel(ETipoCartao.Desconto, "2"));
        }

        [Fact]
        public void NomeComMaisDeDezCaracteres_CortadoEmDez()
        {
            var com = f.NovaComunicacao();
            com.SetCadastroDeCartaoComNome(ETipoCartao.Cliente, "00000001", "ABCDEFGHIJKLMN");
            com.SetCadastroDeCartaoComNomeNivel(ETipoCartao.Cliente, "00000002", "0123456789XYZ", 1);

            // Names over ten characters are cut to their first ten, and the same cut names come
            // back in the list.
            Assert.Equal("ABCDEFGHIJ", com.GetCadastroDeCartaoComNome(ETipoCartao.Cliente, "1").Nome);
            Assert.Equal("0123456789", com.GetCadastroCartaoNomeNivel(ETipoCartao.Cliente, "2").Nome);
            Assert.Equal(new[] { "ABCDEFGHIJ", "0123456789" }, com.GetArquivoCartoesComNome(ETipoCartao.Cliente).Select(c => c.Nome));
        }

        [Fact]
        public void ListaMaiorQueUmLote_VoltaInteiraEmOrdem()
        {
            var com = f.NovaComunicacao();
            // Two full batches plus three cards, so the list takes three batches and the last one
            // is partial.
            int total = 2 * f.Controlador.CartoesPorLote + 3;
            for (int i = 1; i <= total; i++)
                com.SetCadastroDeCartaoComNome(ETipoCartao.Veiculo, Codigo(i), "V" + i);

            var esperados = Enumerable.Range(1, total).ToList();
            Assert.Equal(esperados.Select(Codigo), com.GetArquivoCartoes(ETipoCartao.Veiculo).Select(c => c.Codigo));
            var comNome = com.GetArquivoCartoesComNome(ETipoCartao.Veiculo);
            Assert.Equal(esperados.Select(i => "V" + i), comNome.Select(c => c.Nome));
            // Each card's address is its position in registration order, from 1 to total.
            Assert.Equal(esperados.Select(i => i.ToString()), comNome.Select(c => c.Endereco));

            // A second read starts from the beginning again.
            Assert.Equal(total, com.GetArquivoCartoes(ETipoCartao.Veiculo).Count);
        }

        [Fact]
        public void TipoVazio_ListaVazia()
        {
            var com = f.NovaComunicacao();
            com.SetCadastroDeCartao(ETipoCartao.Cliente, "00000001");

            // A type with no cards gives an empty list rather than null, in both list forms.
            Assert.Empty(com.GetArquivoCartoes(ETipoCartao.Veiculo));
            Assert.Empty(com.GetArquivoCartoesComNome(ETipoCartao.Veiculo));

            // TODOS is not one type: the controller answers 'p'.
            Assert.Contains("Erro:", Assert.Throws<Exception>(() => com.GetArquivoCartoes(ETipoCartao.TODOS)).Message);
        }
    }
}
