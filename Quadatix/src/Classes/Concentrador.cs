/*
 * Holds the identity, versions and settings of one controller and writes them out as XML text. The
 * constructor gives the four list properties empty lists, so ToXML can loop over them straight
 * away. The string properties and ConfiguracaoEmail are not set by the constructor.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using Quadatix.Estruturas_de_Dados;
using Quadatix.Interfaces;

namespace Quadatix.Classes
{
    /// <summary>
    /// Identity, versions and settings of one controller. GetVersaoConcentrador fills it.
    /// </summary>
    [Guid("2D8E1B57-0C59-4B8B-9D43-6A3E1F0C7E21")]
    [ClassInterface(ClassInterfaceType.None)]
    public class Concentrador : IConcentrador
    {
        #region Atributos

        public string NumeroSerie { get; set; }

        public int ID { get; set; }

        public string VersaoHardware { get; set; }

        public string FirmwareBIOS { get; set; }

        public string FirmwareAplicativo { get; set; }

        /// <summary>
        /// If this is never set it stays at the default DateTime, and ToXML writes it as 01/01/0001
        /// 00:00:00.
        /// </summary>
        public DateTime DataHora { get; set; }

        public List<SHorarioEnvioTotais> HorarioEnvioTotais { get; set; }

        public List<SDestinatarioSMTP> DestinatariosTecnica { get; set; }

        public List<SDestinatarioSMTP> DestinatariosPosto { get; set; }

        public SConfiguracaoEmail ConfiguracaoEmail { get; set; }

        public List<SCombustivel> Combustiveis { get; set; }

        public string Protocolo { get; set; }

        #endregion

        #region Construtor

        /// <summary>
        /// Creating the lists here means a new instance serialises with empty Destinatarios,
        /// HorariosEnvioTotais and Combustiveis elements rather than failing on a null list.
        /// </summary>
        public Concentrador()
        {
            HorarioEnvioTotais = new List<SHorarioEnvioTotais>();
            DestinatariosTecnica = new List<SDestinatarioSMTP>();
            DestinatariosPosto = new List<SDestinatarioSMTP>();
            Combustiveis = new List<SCombustivel>();
        }

        #endregion

        #region Métodos

        /// <summary>
        /// The reduced document holds the identity and versions only; the full one adds the
        /// e-mail settings, the recipients, the totals schedules and the fuels.
        /// </summary>
        public string ToXML(bool full = true)
        {
            StringBuilder strbuilder = new StringBuilder();

            // The ID is written as a single-quoted attribute. Every other value except the fuel
            // description is inserted as its plain formatted text, with no escaping.
            strbuilder.AppendFormat("<Concentrador ID='{0}'>", this.ID);
            strbuilder.AppendFormat("<NumeroSerie>{0}</NumeroSerie>", this.NumeroSerie);
            strbuilder.AppendFormat("<VersaoHardware>{0}</VersaoHardware>", this.VersaoHardware);
            strbuilder.AppendFormat("<FirmwareBIOS>{0}</FirmwareBIOS>", this.FirmwareBIOS);
            strbuilder.AppendFormat("<FirmwareAplicativo>{0}</FirmwareAplicativo>", this.FirmwareAplicativo);
            strbuilder.AppendFormat("<Protocolo>{0}</Protocolo>", this.Protocolo);
            // In a custom format, '/' and ':' take the current culture's date and time separators.
            // The day comes first and the hour uses a 24-hour clock.
            strbuilder.AppendFormat("<DataHora>{0:dd/MM/yyyy HH:mm:ss}</DataHora>", this.DataHora);

            // With full false, the document stops after DataHora and the Email, Destinatarios,
            // HorariosEnvioTotais and Combustiveis sections are left out.
            if (full)
            {
                strbuilder.Append("<Email>");
                strbuilder.AppendFormat("<Endereco>{0}</Endereco>", this.ConfiguracaoEmail.Endereco);
                strbuilder.AppendFormat("<Porta>{0}</Porta>", this.ConfiguracaoEmail.Porta);
                strbuilder.AppendFormat("<Usuario>{0}</Usuario>", this.ConfiguracaoEmail.Usuario);
                // The boolean is written as "1" or "0" instead of True or False.
                strbuilder.AppendFormat("<Autenticacao>{0}</Autenticacao>", this.ConfiguracaoEmail.Autenticacao ? "1" : "0");
                strbuilder.AppendFormat("<IdentificacaoPosto>{0}</IdentificacaoPosto>", this.ConfiguracaoEmail.IdentificacaoPosto);
                strbuilder.Append("</Email>");

                strbuilder.Append("<Destinatarios>");
                // All technical recipients come first, then all station recipients, both inside
                // one Destinatarios element and told apart by the element names Tecnica and Posto.
                foreach (SDestinatarioSMTP destinatario in this.DestinatariosTecnica)
                    strbuilder.AppendFormat("<Tecnica Codigo='{0}'>{1}</Tecnica>", destinatario.Codigo, destinatario.Email);
                foreach (SDestinatarioSMTP destinatario in this.DestinatariosPosto)
                    strbuilder.AppendFormat("<Posto Codigo='{0}'>{1}</Posto>", destinatario.Codigo, destinatario.Email);
                strbuilder.Append("</Destinatarios>");

                strbuilder.Append("<HorariosEnvioTotais>");
                foreach (SHorarioEnvioTotais horario in this.HorarioEnvioTotais)
                    strbuilder.AppendFormat("<Horario Codigo='{0}'>{1:00}:{2:00}</Horario>", horario.Codigo, horario.Hora, horario.Minuto);
                strbuilder.Append("</HorariosEnvioTotais>");

                strbuilder.Append("<Combustiveis>");
                // Only the description goes through SecurityElement.Escape, which turns characters
                // such as < and & into XML entities. Codigo and Grupo are written as they format.
                foreach (SCombustivel combustivel in this.Combustiveis)
                    strbuilder.AppendFormat("<Combustivel Codigo='{0}' Grupo='{1}'>{2}</Combustivel>", combustivel.Codigo, combustivel.Grupo, System.Security.SecurityElement.Escape(combustivel.Descricao));
                strbuilder.Append("</Combustiveis>");
            }

            strbuilder.Append("</Concentrador>");

            return strbuilder.ToString();
        }

        #endregion
    }
}
