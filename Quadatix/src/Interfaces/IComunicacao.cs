/*
 * COM-visible dual interface combining state flags, received-data properties and connection
 * methods; ErroDeComunicacao is the only read-only property.
 */
using Quadatix.Enumeracoes;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Quadatix.Interfaces
{
    [Guid("1A4A973B-3B7B-4E43-BB39-C31980D0F6C1")]
    [InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsDual)]
    [ComVisible(true)]
    public interface IComunicacao
    {
        bool TX { get; set; }
        bool RX { get; set; }
        bool ErroDeComunicacao { get; }
        int Concentrador { get; set; }
        /// <summary>
        /// Generic List members are hidden from COM with ComVisible(false), because COM cannot
        /// marshal generic types; COM clients can still reach the plain byte[] ByteArray.
        /// </summary>
        [ComVisible(false)]
        List<string> Parametros { get; set; }
        String RetornoComunicacao { get; set; }
        [ComVisible(false)]
        List<Byte> BytesRecebidos { get; set; }
        byte[] ByteArray { get; set; }
        bool PAF_ECF_COMM { get; set; }        
        int PortaTCPFixa { get; set; }
        bool USBSerial { get; set; }
        [ComVisible(false)]
        List<string> USBPortsSerial { get; set; }

        /// <summary>
        /// Optional parameters: a call that passes only strComando uses a timeout of 1 and true for
        /// both abrirConexao and fecharConexao.
        /// </summary>
        bool ComunicacaoConcentrador(string strComando, int timeout = 1, bool abrirConexao = true, bool fecharConexao = true);
        EStatusDaComunicacaoConcentrador TestarComunicacao();
        EStatusDaComunicacaoConcentrador StatusConnection();
        void AbrirComunicacaoPorta();
        void FecharComunicacaoPorta();
        void ResetDevice();
        void DisposeDevice();
        void StopComm();
        void StartComm();
        String ProtocoloSerial { get; set; }
        Int32 PortaTCPConecta { get; set; }
    }
}
