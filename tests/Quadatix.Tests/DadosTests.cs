/*
 * Checks the data classes Bico, Cartao, Tank and Concentrador on their own, without the controller
 * or a link. The tests cover status letters, XML output, formatting and a few derived values.
 * These tests sit outside the "Concentrador" collection, so the constructor sets the pt-BR culture
 * itself.
 */
using System;
using Quadatix.Classes;
using Quadatix.Enumeracoes;
using Quadatix.Estruturas_de_Dados;
using Xunit;

namespace Quadatix.Tests
{
    /// <summary>
    /// The data objects, through their own code.
    /// </summary>
    public class DadosTests
    {
        public DadosTests()
        {
            // The fixture that sets the culture for the other tests is not used here, and
            // formatting such as "02,31" depends on the decimal comma.
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("pt-BR");
        }

        [Fact]
        public void Bico_SetStatusELeitorStatus()
        {
            Bico bico = new Bico();
            // Status letters are case-sensitive: 'P' and 'p' map to different states.
            bico.SetStatus('P');
            Assert.Equal(EStatusBico.OcupadaBloqueada, bico.Status);
            bico.SetStatus('p');
            Assert.Equal(EStatusBico.Inexistente, bico.Status);
            bico.SetStatus('N');
            Assert.Equal(EStatusBico.SemConfiguracao, bico.Status);
            // An unknown letter throws and keeps the status.
            Assert.Throws<Exception>(() => bico.SetStatus('x'));
            // A rejected letter leaves the status at its previous value.
            Assert.Equal(EStatusBico.SemConfiguracao, bico.Status);

            bico.SetLeitorStatus('2');
            Assert.Equal(ELeitorStatus.ComunicacaoOk, bico.LeitorStatus);
            bico.SetLeitorStatus('9');
            Assert.Equal(ELeitorStatus.SemLeitorConfigurado, bico.LeitorStatus);
        }

        [Fact]
        public void Bico_ToXMLComLeitorEPreco()
        {
            Bico bico = new Bico { Numero = 3, PosicaoFisica = 2, EnderecoLogico = 1, ValorPorLitro = 5.459 };
            bico.Combustivel = new SCombustivel { Codigo = 4 };
            bico.LeitorDeCartao.IDCPU = 7;
            bico.LeitorDeCartao.PortaCPU = 2;

            Assert.Equal("<Bico PosicaoFisica='2'><EnderecoLogico>1</EnderecoLogico><PosicaoLogica>0</PosicaoLogica><Numero>3</Numero>" +
                         "<Combustivel><Codigo>4</Codigo><Descricao/></Combustivel>" +
                         "<LeitorDeCartao><IDCPU>7</IDCPU><PortaCPU>2</PortaCPU></LeitorDeCartao></Bico>", bico.ToXML());
            // Unlike ToXML, ToPrecoXML includes the price per litre, written with a point despite
            // the pt-BR culture.
            Assert.Contains("<Preco>5.459</Preco>", bico.ToPrecoXML());
        }

        [Fact]
        public void Bico_NumeroLogicoMACEPrecoFormatado()
        {
            Bico bico = new Bico { PosicaoLogica = 1, Slot = 0, Canal = 2, EnderecoLogico = 3 };
            Assert.Equal(78, bico.NumeroLogico);

            Assert.False(bico.TemRadio);
            // Setting byte 7 of the eight-byte MAC makes TemRadio true. It appears as the last
            // pair of the colon-separated string.
            bico.Set_MAC_Pos(7, 0x1F);
            Assert.True(bico.TemRadio);
            Assert.Equal("00:00:00:00:00:00:00:1F", bico.StringMAC);

            bico.ValorPorLitro = 2.31;
            bico.VirgulaPU = 2;
            // With VirgulaPU 2 the price is padded to two integer digits and two decimals. Passing
            // true gives zeros in place of the price.
            Assert.Equal("02,31", bico.StrFmtValorPorLitro());
            Assert.Equal("00,00", bico.StrFmtValorPorLitro(true));
        }

        [Fact]
        public void Cartao_ToXMLEqualsEToString()
        {
            Cartao cartao = new Cartao(ETipoCartao.Cliente, "1a2b", "Jo Ão-1");
            // In the XML the number is upper-cased, and the space and the 'Ã' are dropped from the
            // name, so "Jo Ão-1" becomes "Joo-1".
            Assert.Equal("<Cartao><Tipo>Cliente</Tipo><Numero>1A2B</Numero><Nome>Joo-1</Nome><Nivel>0</Nivel></Cartao>", cartao.ToXML());

            // "1a2b" was upper-cased, so it matches "1A2B". A different card type makes the cards
            // unequal.
            Assert.True(cartao.Equals(new Cartao(ETipoCartao.Cliente, "1A2B", "Jo Ão-1")));
            Assert.False(cartao.Equals(new Cartao(ETipoCartao.Veiculo, "1A2B", "Jo Ão-1")));
            Assert.False(cartao.Equals(null));
            // The set keeps a single element, so equal cards also share a hash code.
            Assert.Single(new System.Collections.Generic.HashSet<Cartao> { cartao, new Cartao(ETipoCartao.Cliente, "1A2B", "Jo Ão-1") });

            // ToString pads the type and number into fixed columns and keeps the name exactly as
            // given.
            Assert.Equal("Cliente                             1A2B                  Jo Ão-1", cartao.ToString());
        }

        [Fact]
        public void Tank_ToXMLEInclinacao()
        {
            Tank tank = new Tank { Addr = 2, Name = "Tanque de diesel S10 numero dois", Enabled = true, TankType = ETankTypes.VerticalLeveled };
            string xml = tank.ToXML();
            // The name is cut to its first 25 characters.
            Assert.StartsWith("<Tank Addr=\"2\"><Name>Tanque de diesel S10 nume</Name>", xml);
            Assert.Contains("<Enabled>1</Enabled>", xml);
            Assert.Contains("<TankType>3</TankType>", xml);
            tank.Name = "Diesel S10 & S500";
            Assert.Contains("<Name>Diesel S10 &amp; S500</Name>", tank.ToXML());

            // 0.573 degrees is the angle whose tangent is 10/1000, the level difference over the
            // length. Swapping the two levels gives the same value, and a length of 0 gives 90.
            Assert.Equal(0.573, tank.GetTankInclination(10, 20, 1000), 3);
            Assert.Equal(tank.GetTankInclination(20, 10, 1000), tank.GetTankInclination(10, 20, 1000));
            Assert.Equal(90, tank.GetTankInclination(0, 5, 0));
        }

        [Fact]
        public void Concentrador_ToXMLReduzidoECompleto()
        {
            Concentrador concentrador = new Concentrador { ID = 1, NumeroSerie = "1234", Protocolo = "2.1" };
            concentrador.Combustiveis.Add(new SCombustivel { Codigo = 1, Grupo = 2, Descricao = "Gasolina Comum" });

            // ToXML(false) leaves out the fuel list that the default call includes.
            string reduzido = concentrador.ToXML(false);
            Assert.StartsWith("<Concentrador ID='1'><NumeroSerie>1234</NumeroSerie>", reduzido);
            Assert.DoesNotContain("<Combustiveis>", reduzido);
            Assert.Contains("<Combustivel Codigo='1' Grupo='2'>Gasolina Comum</Combustivel>", concentrador.ToXML());
        }
    }
}
