/*
 * Declares the dual COM interface for a concentrador's identity, clock and stored settings, with
 * ToXML to serialise them. Its list properties reuse the SHorarioEnvioTotais, SDestinatarioSMTP
 * and SCombustivel structs that the communication interfaces read and write one at a time.
 */
using Quadatix.Classes;
using Quadatix.Estruturas_de_Dados;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Quadatix.Interfaces
{
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [ComVisible(true)]
    [Guid("44328882-F69F-4561-A241-B5BBE2A3A1DB")]
    public interface IConcentrador
    {
        #region Atributos

        string NumeroSerie { get; set; }

        int ID { get; set; }

        string VersaoHardware { get; set; }

        string FirmwareBIOS { get; set; }

        string FirmwareAplicativo { get; set; }

        DateTime DataHora { get; set; }

        /// <summary>
        /// The List properties are hidden from COM, so COM clients reach only the scalar values,
        /// ConfiguracaoEmail and ToXML.
        /// </summary>
        [ComVisible(false)]
        List<SHorarioEnvioTotais> HorarioEnvioTotais { get; set; }

        [ComVisible(false)]
        List<SDestinatarioSMTP> DestinatariosTecnica { get; set; }

        [ComVisible(false)]
        List<SDestinatarioSMTP> DestinatariosPosto { get; set; }

        SConfiguracaoEmail ConfiguracaoEmail { get; set; }

        [ComVisible(false)]
        List<SCombustivel> Combustiveis { get; set; }

        string Protocolo { get; set; }

        #endregion

        #region Métodos

        string ToXML(bool full = true);

        #endregion
    }
}
