/*
 * Represents a card read at a nozzle by its type, code, Endereco, name and Nivel, with support for
 * XML, text, equality and hashing. The default constructor sets the code to an empty string, while
 * the other two constructors store the code upper-cased and may also take a name. Equals and
 * GetHashCode use the same five fields and treat null strings as empty, so comparisons and
 * dictionary lookups agree.
 */
using System;
using Quadatix.Interfaces;
using Quadatix.Enumeracoes;
using System.Runtime.InteropServices;

namespace Quadatix.Classes
{
    [Guid("F7894D91-593E-47EB-A5F0-8AB9EBADFB2A")]
    [ClassInterface(ClassInterfaceType.None)]
    public class Cartao : ICartao
    {
        #region Atributos

        private ETipoCartao tipo;
        private string strCodigo;
        private string strEndereco;
        #endregion

        #region Construtor

        public Cartao()
        {
            // Endereco and Nome stay null; ToXML, Equals and GetHashCode treat them as empty.
            strCodigo = "";
        }



        #endregion

        #region Propriedades

        /// <summary>
        /// Tipo do cartão inserido no leitor do bico.
        /// </summary>
        public ETipoCartao Tipo { get { return tipo; } set { tipo = value; } }

        /// <summary>
        /// Código do cartão inserido no leitor do bico.
        /// </summary>
        public string Codigo { get { return strCodigo; } set { strCodigo = value; } }

        public string Endereco { get { return strEndereco; } set { strEndereco = value; } }

        public string Nome { get; set; }

        public Int16 Nivel { get; set; }
        #endregion

        public Cartao(ETipoCartao tipo, string strCodigo)
        {
            this.tipo = tipo;
            // strCodigo must not be null because ToUpper is called on it. A code assigned through
            // the Codigo property is stored as given, not upper-cased.
            this.strCodigo = strCodigo.ToUpper();
        }

        public Cartao(ETipoCartao tipo, string strCodigo, string nome)
        {
            this.tipo = tipo;
            this.strCodigo = strCodigo.ToUpper();
            this.Nome = nome;
        }

        /// <summary>
        /// Devolve um XML contento os dados do Cartão.
        /// </summary>
        public string ToXML()
        {
            System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();

            string nome = this.Nome ?? string.Empty;
            // Strips every character except ASCII letters, digits, '.', '-' and '_', so "Frota-01
            // A/B" becomes "Frota-01AB". This also removes characters that would break the XML.
            if (!string.IsNullOrEmpty(nome))
                nome = System.Text.RegularExpressions.Regex.Replace(nome, @"[^0-9a-zA-Z.\-_]", "");

            stringBuilder.AppendFormat("<Cartao>", new object[0]);
            stringBuilder.AppendFormat("<Tipo>{0}</Tipo>", this.tipo.ToString());
            stringBuilder.AppendFormat("<Numero>{0}</Numero>", this.Codigo ?? string.Empty);
            stringBuilder.AppendFormat("<Nome>{0}</Nome>", nome ?? string.Empty);
            stringBuilder.AppendFormat("<Nivel>{0}</Nivel>", this.Nivel);
            stringBuilder.AppendFormat("</Cartao>", new object[0]);

            return stringBuilder.ToString();
        }

        public override bool Equals(Object obj)
        {
            //Check for null and compare run-time types.
            if (obj == null) return false;

            if (Object.ReferenceEquals(this, obj)) return true;
            // The exact run-time type must match, so an instance of a derived type never equals a
            // plain Cartao. Strings compare ordinally and case-sensitively, with null counted as
            // empty; Nivel is compared through its text, which matches numeric equality.
            if (obj.GetType() != this.GetType()) return false;

            Cartao cartao = (Cartao)obj;
            return (this.tipo == cartao.tipo) && (string.Equals((this.strCodigo ?? string.Empty), (cartao.strCodigo ?? string.Empty))) &&
                   (string.Equals((this.strEndereco ?? string.Empty), (cartao.strEndereco ?? string.Empty))) &&
                   (string.Equals((this.Nivel.ToString()), (cartao.Nivel.ToString()))) &&
                   (string.Equals((this.Nome ?? string.Empty), (cartao.Nome ?? string.Empty)));
        }

        public override string ToString()
        {
            string nomeExt = this.Nome ?? string.Empty;
            // Columns have a fixed width: the type is left-aligned and the code and name are
            // right-aligned, each in 15 characters, separated by ten spaces. Longer values are not
            // truncated.
            return string.Format("{0}          {1}          {2}", this.tipo.ToString().PadRight(15), this.Codigo.PadLeft(15), nomeExt.PadLeft(15));
        }

        /// <summary>
        /// Built from the same fields as Equals, so equal cards share one hash code.
        /// </summary>
        public override int GetHashCode()
        {
            // Null strings hash as empty, which keeps the hash consistent with Equals, where null
            // and empty count as equal.
            return this.tipo.GetHashCode() ^ (this.strCodigo ?? string.Empty).GetHashCode() ^ (this.strEndereco ?? string.Empty).GetHashCode() ^
                   this.Nivel.GetHashCode() ^ (this.Nome ?? string.Empty).GetHashCode();
        }
    }

}
