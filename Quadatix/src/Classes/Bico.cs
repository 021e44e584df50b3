/*
 * Holds the configuration and live readings of one fuel nozzle: its physical and logical
 * addressing, decimal settings, last sale value, litres and unit price, Encerrante strings, card
 * reader and radio MAC bytes. SetStatus(Comunicacao) and SetEncerrantes ask a Comunicacao object
 * for a fresh Bico keyed by Numero and copy selected fields into this instance. SetStatus(char)
 * and SetLeitorStatus decode single-character status codes. ValorIntPorLitro turns the unit price
 * into a scaled integer, which StrFmtValorPorLitro then formats, and NumeroLogico combines logical
 * position, slot, channel and logical address into one number. ToXML and ToPrecoXML serialize the
 * nozzle, and ToXML embeds the card reader's own XML.
 */
using System;
using System.Runtime.InteropServices;
using Operacoes.Classes;
using Quadatix.Estruturas_de_Dados;
using Quadatix.Enumeracoes;
using Quadatix.Interfaces;
using System.Globalization;
using System.Text;

namespace Quadatix.Classes
{
    //---------------------------------------------------------------------------------------------------------------------//
    //*************************************************** Classe Bico *****************************************************//
    //---------------------------------------------------------------------------------------------------------------------//

    [Guid("B0423E9F-6128-4A10-8E61-52A51EE0404C")]
    [ClassInterface(ClassInterfaceType.None)]
    public class Bico : IBico
    {
        #region Atributos

        /// <summary>
        /// Key passed to Comunicacao.GetStatusBico and GetEncerrantesBico, so it must be set before
        /// SetStatus(Comunicacao) or SetEncerrantes is called; it starts at 0.
        /// </summary>
        int intNumero = 0;
        int intCanal;
        int intSlot;
        char chrModelo;
        char chrModo;
        int intEnderecoLogico;
        int intPosicaoLogica;
        /// <summary>
        /// Defaults to 3 decimal places for litres, and the constructor assigns 3 again.
        /// </summary>
        int intVirgulaLitro = 3;
        /// <summary>
        /// Number of decimal places in the unit price; it picks the multiplier in ValorIntPorLitro
        /// and the comma position in StrFmtValorPorLitro, and stays 0 unless set.
        /// </summary>
        int intVirgulaPU;
        double dblValorNaBomba;
        double dblLitrosNaBomba;
        double dblValorPorLitro;
        string strEncerranteLitro;
        string strEncerranteLitroInicial;
        string strEncerranteValor;
        int intPosicaoFisica;
        string strTemplate;
        EStatusBico status;
        Cartao cartao;
        /// <summary>
        /// Used only to build the wrapped error messages in the catch blocks of
        /// SetStatus(Comunicacao), SetEncerrantes and GetValorSlotCanal.
        /// </summary>
        Operacao operacoes;
        SCombustivel combustivel;
        /// <summary>
        /// Created in the constructor; ToXML appends its XML inside the Bico element.
        /// </summary>
        LeitorDeCartao leitordeCartao;
        #endregion
        #region Propriedades

        /// <summary>
        /// Numero do bico logico no concentrador.
        /// 0 - ÚLTIMO BICO
        /// </summary>
        public int Numero { get { return intNumero; } set { intNumero = value; } }

        /// <summary>
        /// Posição fisica.
        /// Numero do bico fisico na ilha.
        /// 99 - UTILIZADO COMO ÚLTIMO BICO
        /// </summary>
        public int PosicaoFisica { get { return intPosicaoFisica; } set { intPosicaoFisica = value; } }

        /// <summary>
        /// 0, 1, 2 ou 3.
        /// </summary>
        public int Canal { get { return intCanal; } set { intCanal = value; } }

        /// <summary>
        /// 0, 1, 2 ou 3.
        /// </summary>
        public int Slot { get { return intSlot; } set { intSlot = value; } }

        /// <summary>
        /// Somente para 98xi.
        /// 1 - Eletrônico,
        /// 2 - Control Banner,
        /// 3 - Control Banner Fiscal,
        /// 4 - Eletrônico com 1 pulso/litro
        /// </summary>
        public char Modelo { get { return chrModelo; } set { chrModelo = value; } }

        /// <summary>
        /// Somente para 98xi.
        /// B - PHM1V,
        /// L - PHL1V
        /// </summary>
        public char Modo { get { return chrModo; } set { chrModo = value; } }

        /// <summary>
        /// 1,2,3,4
        /// </summary>
        public int EnderecoLogico { get { return intEnderecoLogico; } set { intEnderecoLogico = value; } }

        /// <summary>
        /// 1,2,3,4
        /// </summary>
        public int PosicaoLogica { get { return intPosicaoLogica; } set { intPosicaoLogica = value; } }

        /// <summary>
        /// Quantidade de casas decimais automático.
        /// </summary>
        public int VirgulaLitro { get { return intVirgulaLitro; } set { intVirgulaLitro = value; } }

        /// <summary>
        /// Quantidade de casas decimais do preco por unidade do combustível.
        /// </summary>
        public int VirgulaPU { get { return intVirgulaPU; } set { intVirgulaPU = value; } }

        /// <summary>
        /// Valor da venda feita na bomba. Esse valor é atualizado no momento da atualização do status.
        /// </summary>
        public double ValorNaBomba { get { return dblValorNaBomba; } set { dblValorNaBomba = value; } }

        /// <summary>
        /// Litros da venda feita na bomba. Esse valor é atualizado no momento da atualização do status.
        /// </summary>
        public double LitrosNaBomba { get { return dblLitrosNaBomba; } set { dblLitrosNaBomba = value; } }

        /// <summary>
        /// Valor por litro da venda feita na bomba atual. Esse valor é atualizado no momento da atualização do status.
        /// </summary>
        public double ValorPorLitro { get { return dblValorPorLitro; } set { dblValorPorLitro = value; } }

        /// <summary>
        /// Retorna o valor do preco por litro em inteiro. <para/>
        /// Respeitando o VirgulaPU.
        /// </summary>
        public short ValorIntPorLitro()
        {
            short Total;

            // Scales the price by 10 to the power VirgulaPU: 4.599 with VirgulaPU 3 gives 4599,
            // and 2.31 with VirgulaPU 2 gives 231. Any value other than 0, 1 or 2, negatives
            // included, takes the times-1000 branch. Convert.ToInt16 rounds to the nearest
            // integer, with ties going to the even neighbour, and throws OverflowException above
            // 32767, so a price of 40 at three decimals (40000) cannot be converted.
            switch (intVirgulaPU)
            {
                case 0:
                    Total = Convert.ToInt16(this.ValorPorLitro);
                    break;
                case 1:
                    Total = Convert.ToInt16(this.ValorPorLitro * 10);
                    break;
                case 2:
                    Total = Convert.ToInt16(this.ValorPorLitro * 100);
                    break;
                default:
                    Total = Convert.ToInt16(this.ValorPorLitro * 1000);
                    break;
            }

            return Total;
        }

        /// <summary>
        /// Retorna o valor do preco por litro em string. <para/>
        /// Ex: ..., 2.31, 3.13, ...<para/>
        /// Respeitando o VirgulaPU.
        /// </summary>
        /// <param name="zero">Informa se irá retornar zerado</param>
        public string StrFmtValorPorLitro(bool? zero = false)
        {
            // zero == true skips the price conversion entirely. Otherwise the integer price is
            // padded to at least four digits, and the comma goes VirgulaPU digits from the right.
            // For example, 2.31 with VirgulaPU 2 gives 231, then "0231", then "02,31", and 10.000
            // with VirgulaPU 3 gives "10,000". A VirgulaPU above the digit count makes Substring throw.
            string aux = zero == true ? "0000" : ValorIntPorLitro().ToString("0000");
            // The decimal separator is always a comma, whatever the culture. With VirgulaPU 0 the
            // second part is empty, so 231 becomes "0231,". A null zero argument behaves like
            // false.
            return string.Format("{0},{1}", aux.Substring(0, aux.Length - VirgulaPU), aux.Substring(aux.Length - VirgulaPU));
        }

        public EStatusBico Status { get { return status; } set { status = value; } }

        public ELeitorStatus LeitorStatus { get; set; }

        /// <summary>
        /// Not created by the constructor, so it stays null until assigned.
        /// </summary>
        public Cartao Cartao { get { return cartao; } set { cartao = value; } }

        public string EncerranteLitro { get { return strEncerranteLitro; } set { strEncerranteLitro = value; } }

        public string EncerranteLitroInicial { get { return strEncerranteLitroInicial; } set { strEncerranteLitroInicial = value; } }

        public string EncerranteValor { get { return strEncerranteValor; } set { strEncerranteValor = value; } }
        
        /// <summary>
        /// Modelo do leitor instalado na ilha.
        /// </summary>
        public string Template { get { return strTemplate; } set { strTemplate = value; } }

        public SCombustivel Combustivel { get { return combustivel; } set { combustivel = value; } }

        public int Tanque { get; set; }

        public LeitorDeCartao LeitorDeCartao { get { return leitordeCartao; } set { leitordeCartao = value; } }


        #region Propriedades para o FlowForecourt

        /// <summary>
        /// ((posicaoLogica * 64) + (Slot_Canal) * 4) + enderecoLogico - 1
        /// </summary>
        public long NumeroLogico
        {
            get
            {
                // Example: PosicaoLogica 1, Slot 0, Canal 2 and EnderecoLogico 1 give 64 + 3*4 + 1
                // - 1 = 76. GetValorSlotCanal returns 1 to 16 and EnderecoLogico runs 1 to 4, so
                // logical position p covers the consecutive values 64p+4 through 64p+67 without
                // overlapping the next position.
                return (PosicaoLogica * 64) + (this.GetValorSlotCanal() * 4) + this.EnderecoLogico - 1;
            }
        }

        /// <summary>
        /// Eight bytes by default. TemRadio and StringMAC always read indexes 0 to 7, so an array
        /// assigned through MAC needs at least eight bytes or they throw IndexOutOfRangeException.
        /// </summary>
        private byte[] MACbytes = new byte[8];
        public bool TemRadio
        {
            get
            {
                // Stays false only when all eight bytes are zero; the loop stops at the first
                // non-zero byte.
                bool HaRadio = false;

                for (int i = 0; i < 8; i++)
                {
                    if (MACbytes[i] != 0)
                    {
                        HaRadio = true;
                        break;
                    }
                }
                return HaRadio;
            }
        }
        public string StringMAC
        {
            get
            {
                // Builds eight upper-case two-digit hex pairs joined by colons, such as
                // 00:1A:2B:3C:4D:5E:6F:70; bytes past the eighth are ignored.
                string lMAC = "";

                for (int i = 0; i < 8; i++)
                {
                    if (lMAC.Length > 0)
                        lMAC = lMAC + ":";

                    lMAC = lMAC + string.Format("{0:X2}", MACbytes[i]);
                }

                return lMAC;
            }
        }
        public byte[] MAC { get { return MACbytes; } set { MACbytes = value; } }

        public byte Get_MAC_Pos(Int16 Pos)
        {
            // Pos indexes the current MAC array directly, so it must lie within its bounds, 0 to 7
            // for the default array.
            return MACbytes[Pos];
        }
        public void Set_MAC_Pos(Int16 Pos, byte value)
        {
            // Writes into the same array that MAC returns, so the change shows at once in MAC,
            // TemRadio and StringMAC.
            MACbytes[Pos] = value;
        }
        #endregion

        #endregion

        #region Construtor

        /// <summary>
        /// Leaves Cartao, Combustivel and the Encerrante strings unset; it creates the Operacao
        /// used for error messages and the card reader that ToXML serializes.
        /// </summary>
        public Bico()
        {
            intVirgulaLitro = 3;
            operacoes = new Operacao();
            leitordeCartao = new LeitorDeCartao();
        }

        #endregion
        
        /// <summary>
        /// Seta o status carregando uma variavel char.
        /// </summary>
        /// <param name="status">
        /// Variável que conterá a letra correspondente ao status.
        /// </param>
        public void SetStatus(char status)
        {
            try
            {
                // Codes are case-sensitive: 'P' is OcupadaBloqueada while 'p' is Inexistente. 'f'
                // and 'N' both map to SemConfiguracao, and 'p' and the NUL character both map to
                // Inexistente. Any other character throws, which leaves the previous status in
                // place.
                switch (status)
                {
                    
                    case 'H':
                        this.status = EStatusBico.SemComunicacaoRadio;
                        break;

                    case 'L':
                        this.status = EStatusBico.Livre;
                        break;

                    case 'O':
                        this.status = EStatusBico.Ocupado;
                        break;

                    case 'D':
                        this.status = EStatusBico.SemComunicacao;
                        break;

                    case 'E':
                        this.status = EStatusBico.LivreBloqueada;
                        break;

                    case 'P':
                        this.status = EStatusBico.OcupadaBloqueada;
                        break;

                    case 'C':
                        this.status = EStatusBico.SolicitandoLiberacaoComCartao;
                        break;

                    case 'S':
                        this.status = EStatusBico.SolicitandoLiberacaoSemCartao;
                        break;

                    case 'p':
                        this.status = EStatusBico.Inexistente;
                        break;
                        
                    case 'B':
                        this.status = EStatusBico.Bloqueado;
                        break;

                    case 'f':
                        this.status = EStatusBico.SemConfiguracao;
                        break;

                    case 'N':
                        this.status = EStatusBico.SemConfiguracao;
                        break;

                    case '\x00':
                        this.status = EStatusBico.Inexistente;
                        break;

                    default:
                        throw new Exception("O Status não foi identificado.");
                 }
                    
            }
            catch (Exception ex){throw ex;}
        }

        /// <summary>
        /// Atualiza o status e os valores do bico obtidos pela comunicação.
        /// </summary>
        /// <param name="comunicacao"></param>
        public bool SetStatus(Comunicacao comunicacao)
        {
            Bico bico = new Bico();
            try
            {
                // The returned Bico carries the fresh readings. Only the value, litres, unit price
                // and status are copied, so configuration such as Slot, Canal and VirgulaPU on
                // this instance is kept.
                bico = comunicacao.GetStatusBico(intNumero);

                // A null reply leaves every field unchanged, and the method returns true either
                // way; failure is signalled only by throwing, with the original exception wrapped
                // in a message from Operacao.
                if (bico != null)
                {
                    this.dblValorNaBomba = bico.dblValorNaBomba;
                    this.dblLitrosNaBomba = bico.dblLitrosNaBomba;
                    this.dblValorPorLitro = bico.ValorPorLitro;
                    this.status = bico.status;
                }

                return true;
            }
            catch (Exception er) { throw new Exception(operacoes.GetMensagemDeErro(er, "Erro ao setar o status do bico", this.GetType().Namespace, this.GetType().ToString(), System.Reflection.MethodInfo.GetCurrentMethod().Name)); }
        }

        /// <summary>
        /// Seta o status do leitor carregando uma variavel char.
        /// </summary>
        /// <param name="status">
        /// Variável que conterá a letra correspondente ao status.
        /// </param>
        public void SetLeitorStatus(char status)
        {
            try
            {
                // Unknown input never throws: anything other than '1' or '2' means
                // SemLeitorConfigurado.
                switch (status)
                {
                    case '1':
                        this.LeitorStatus = ELeitorStatus.SemComunicacao;
                        break;
                    case '2':
                        this.LeitorStatus = ELeitorStatus.ComunicacaoOk;
                        break;
                    default:
                        this.LeitorStatus = ELeitorStatus.SemLeitorConfigurado;
                        break;
                }
            }
            catch (Exception ex){throw ex;}
        }

        public bool SetEncerrantes(Comunicacao comunicacao)
        {
            Bico bico = new Bico();
            try
            {
                // Copies only EncerranteLitro and EncerranteValor, leaving EncerranteLitroInicial
                // as it was. There is no null check on the reply, so a null result ends in the
                // catch and is rethrown as a wrapped exception.
                bico = comunicacao.GetEncerrantesBico(intNumero);
                this.strEncerranteLitro = bico.strEncerranteLitro;
                this.strEncerranteValor = bico.strEncerranteValor;
                return true;
            }
            catch (Exception er) { throw new Exception(operacoes.GetMensagemDeErro(er, "Erro ao setar os encerrantes do bico", this.GetType().Namespace, this.GetType().ToString(), System.Reflection.MethodInfo.GetCurrentMethod().Name)); }
        }

        public string ToXML()
        {

            StringBuilder strbuilder = new StringBuilder();
            try
            {
                // PosicaoFisica goes in an attribute and the numeric fields in child elements.
                // These values are integers and need no escaping, so the output starts like <Bico
                // PosicaoFisica='3'><EnderecoLogico>1</EnderecoLogico>.
                strbuilder.AppendFormat("<Bico PosicaoFisica='{0}'>", this.intPosicaoFisica);

                strbuilder.AppendFormat("<EnderecoLogico>{0}</EnderecoLogico>", this.intEnderecoLogico);

                strbuilder.AppendFormat("<PosicaoLogica>{0}</PosicaoLogica>", this.intPosicaoLogica);

                strbuilder.AppendFormat("<Numero>{0}</Numero>", this.intNumero);

                strbuilder.Append("<Combustivel>");
                strbuilder.AppendFormat("<Codigo>{0}</Codigo>", this.combustivel.Codigo);

                // The description is escaped with SecurityElement.Escape so characters such as &
                // and < keep the XML valid; a null or empty description becomes an empty Descricao
                // element.
                if (this.combustivel.Descricao != null && !this.combustivel.Descricao.Equals(string.Empty))
                {
                    strbuilder.AppendFormat("<Descricao>{0}</Descricao>", System.Security.SecurityElement.Escape(this.combustivel.Descricao));
                }
                else
                {
                    strbuilder.Append("<Descricao/>");
                }
                strbuilder.Append("</Combustivel>");

                // The card reader's XML is nested inside Bico, after the Combustivel element.
                strbuilder.Append(this.leitordeCartao.ToXML());

                strbuilder.Append("</Bico>");

                return strbuilder.ToString();

            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public string ToPrecoXML()
        {

            StringBuilder strbuilder = new StringBuilder();
            try
            {
                // N3 always writes three decimals with invariant group separators, so 4.599 stays
                // 4.599 and 1234.5 becomes 1,234.500.
                string preco = this.ValorPorLitro.ToString("N3", CultureInfo.InvariantCulture);

                strbuilder.AppendFormat("<Bico PosicaoFisica='{0}'>", this.intPosicaoFisica);

                strbuilder.AppendFormat("<EnderecoLogico>{0}</EnderecoLogico>", this.intEnderecoLogico);

                strbuilder.AppendFormat("<PosicaoLogica>{0}</PosicaoLogica>", this.intPosicaoLogica);

                strbuilder.AppendFormat("<Numero>{0}</Numero>", this.intNumero);

                // The invariant text computed above, so the price reads the same on every machine.
                strbuilder.AppendFormat("<Preco>{0}</Preco>", preco);

                strbuilder.Append("</Bico>");

                return strbuilder.ToString();

            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        #region Métodos Privados

        /// <summary>
        /// Retorna ((intSlot * 4) + intCanal) + 1
        /// </summary>
        private int GetValorSlotCanal()
        {
            try
            {
                // Explicit table of ((Slot * 4) + Canal) + 1 for Slot and Canal from 0 to 3; for
                // example, Slot 2 and Canal 1 give 10. Any other combination, including
                // out-of-range or negative values, falls through to the final branch and yields
                // 16.
                if (intSlot == 0 && intCanal == 0) return 1;
                else if (intSlot == 0 && intCanal == 1) return 2;
                else if (intSlot == 0 && intCanal == 2) return 3;
                else if (intSlot == 0 && intCanal == 3) return 4;
                else if (intSlot == 1 && intCanal == 0) return 5;
                else if (intSlot == 1 && intCanal == 1) return 6;
                else if (intSlot == 1 && intCanal == 2) return 7;
                else if (intSlot == 1 && intCanal == 3) return 8;
                else if (intSlot == 2 && intCanal == 0) return 9;
                else if (intSlot == 2 && intCanal == 1) return 10;
                else if (intSlot == 2 && intCanal == 2) return 11;
                else if (intSlot == 2 && intCanal == 3) return 12;
                else if (intSlot == 3 && intCanal == 0) return 13;
                else if (intSlot == 3 && intCanal == 1) return 14;
                else if (intSlot == 3 && intCanal == 2) return 15;
                else return 16;
            }
            catch (Exception ex) { throw new Exception(operacoes.GetMensagemDeErro(ex, "Erro ao setar o valor de SlotCanal", this.GetType().Namespace, this.GetType().ToString(), System.Reflection.MethodInfo.GetCurrentMethod().Name)); }
        }

        #endregion
    }
}
