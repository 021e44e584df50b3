using System;
using Quadatix.Estruturas_de_Dados;
using System.Runtime.InteropServices;
using Quadatix.Enumeracoes;
using Quadatix.Interfaces;

namespace Quadatix.Classes
{
    /// <summary>
    /// ClassInterfaceType.None means COM clients reach this class only through IAbastecimento, so
    /// anything they need must also be declared on that interface.
    /// </summary>
    [Guid("C87BDDA9-6BE7-40AB-9500-5A948C0659D6")]
    [ClassInterface(ClassInterfaceType.None)]
    public class Abastecimento : IAbastecimento
    {
        #region Atributos

        private Concentrador concentrador;
        private Bico bico;
        private int intCasaDecValorPorLitro;
        private Cartao cartaoFuncionario;
        private Cartao cartaoCliente;
        private Cartao cartaoVeiculo;
        private Cartao cartaoMotorista;

        #endregion


        #region Propriedades

        /// <summary>
        /// Endereco do abastecimento.
        /// Composto por [Concentrador][PosicaoFisica][1]{YYYY}
        /// Onde YYYY = Ano da oepração (valor máximo 9999).
        /// </summary>
        public string Endereco { get; set; }

        /// <summary>
        /// Endereco do abastecimento em bytes.
        /// Composto por [Concentrador][PosicaoFisica][1]{YYYY}
        /// Onde YYYY = Ano da oepração (valor máximo 9999).
        /// </summary>
        public byte[] EnderecoBytes { get; set; }

        public EStatusAbastecimento Status { get; set; }

        public string ID { get; set; }

        public Concentrador Concentrador { get { return concentrador; } set { concentrador = value; } }

        public Bico Bico { get { return bico; } set { bico = value; } }

        /// <summary>
        /// Data e hora do abastecimento.
        /// </summary>
        public DateTime DataHora { get; set; }

        /// <summary>
        /// Valor liberado na bomba.
        /// </summary>
        public double ValorAbastecido { get; set; }
 
        /// <summary>
        /// Litros liberados na bomba.
        /// </summary>
        public double LitrosAbastecidos { get; set; }

        /// <summary>
        /// Valor do litro no momento do abastecimento.
        /// </summary>
        public double ValorPorLitro { get; set; }

        /// <summary>
        /// Liters always use three decimal places. CasaDecimalLitro has no setter, so callers
        /// cannot change this.
        /// </summary>
        private int intCasaDecLitro = 3;
        public int CasaDecimalLitro
        {
            get { return intCasaDecLitro; }
        }
        
        /// <summary>
        /// This has no default, so it stays 0 until the price's decimal places are assigned.
        /// </summary>
        public int CasaDecimalValorPorLitro { get { return intCasaDecValorPorLitro; } set { intCasaDecValorPorLitro = value; } }

        public Cartao CartaoFuncionario { get { return cartaoFuncionario; } set { cartaoFuncionario = value; } }

        /// <summary>
        /// Cartão do cliente que solicitou a autorização para abastecer.
        /// </summary>
        public Cartao CartaoCliente { get { return cartaoCliente; } set { cartaoCliente = value; } }

        public Cartao CartaoVeiculo { get { return cartaoVeiculo; } set { cartaoVeiculo = value; } }

        public Cartao CartaoMotorista { get { return cartaoMotorista; } set { cartaoMotorista = value; } }

        public int TempoDeAbastecimento { get; set; }

        public EStatusConfirmacaoLeitura StatusConfirmacaoLeitura { get; set; }
        
        #endregion

        #region Construtor

        /// <summary>
        /// Every reference member is created here, so a new record can be read without null checks
        /// on Bico, Concentrador or any of the four cards.
        /// </summary>
        public Abastecimento()
        {
            bico = new Bico();
            concentrador = new Concentrador();
            cartaoCliente = new Cartao();
            cartaoFuncionario = new Cartao();
            cartaoMotorista = new Cartao();
            cartaoVeiculo = new Cartao();

            TempoDeAbastecimento = 0;
        }

        #endregion
    
    }
}
