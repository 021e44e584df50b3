/*
 * Record that keeps the MAC both as bytes and as text in separate fields, so nothing here keeps
 * the two in step.
 */
using System;
using System.Runtime.InteropServices;
using Quadatix.Enumeracoes;

namespace Quadatix.Estruturas_de_Dados
{
    [Guid("E72EFAC9-7C3F-4AB4-9C2E-BF97DB0B055B")]
    public struct Dispositivo
    {
        public ETipoDispositivo Tipo;
        public byte[] MACBytes;
        public string StrMAC;
        public int Canal;
        public int SinalRadio;
        public bool Flag;
        public byte[] Reservado;
    }
}
