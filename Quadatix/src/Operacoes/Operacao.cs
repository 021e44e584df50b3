using System;

namespace Operacoes.Classes
{
    /// <summary>
    /// Conversions shared by the frames (BCD, big-endian integers) and the text of the error
    /// messages. Every message starts with "Erro:", which the callers test to avoid wrapping a
    /// message twice.
    /// </summary>
    public class Operacao
    {
        #region Mensagens

        public string GetMensagemDeErro(Exception ex, string mensagem, string nameSpace, string classe, string metodo)
        {
            // For example "Erro: Erro ao ler o relógio. Timeout (Quadatix.Classes.Comunicacao.GetRelogioConcentrador)".
            return string.Format("Erro: {0}. {1} ({2}.{3})", mensagem, ex.Message, classe, metodo);
        }

        #endregion

        #region Conversões

        /// <summary>
        /// Two decimal digits in one byte: 45 becomes 0x45.
        /// </summary>
        public byte IntToBCD(int valor)
        {
            return Convert.ToByte(((valor / 10) << 4) | (valor % 10));
        }

        /// <summary>
        /// 0x45 becomes 45.
        /// </summary>
        public int BCDToInt(byte valor)
        {
            return ((valor >> 4) * 10) + (valor & 0x0F);
        }

        /// <summary>
        /// High byte first: 300 becomes 0x01 0x2C.
        /// </summary>
        public byte[] LongTo2BytesRepresentation(long valor)
        {
            return new byte[] { (byte)(valor >> 8), (byte)valor };
        }

        /// <summary>
        /// High byte first: 11458 becomes 0x00 0x00 0x2C 0xC2.
        /// </summary>
        public byte[] LongTo4BytesRepresentation(long valor)
        {
            return new byte[] { (byte)(valor >> 24), (byte)(valor >> 16), (byte)(valor >> 8), (byte)valor };
        }

        #endregion
    }
}
