namespace Quadatix.Classes
{
    using Quadatix.Enumeracoes;
    using System;
    using System.Collections.Generic;

    public partial class Comunicacao
    {
        #region Descarga

        /// <summary>
        /// Confirms the delivery record that GetDescarga read, so the controller drops it. Sent as
        /// the 'x' subcommand under "TK" (the read is 'X') with the tank number.
        /// </summary>
        public EStatusComando SetConfirmaDescarga(int numero_tanque)
        {
            try
            {
                int index = 0;
                ByteArray = new byte[10];
                ByteArray[index++] = Convert.ToByte('<');
                ByteArray[index++] = Convert.ToByte('C');
                ByteArray[index++] = Convert.ToByte(this.Concentrador);
                ByteArray[index++] = Convert.ToByte('T');
                ByteArray[index++] = Convert.ToByte('K');
                ByteArray[index++] = Convert.ToByte(2);
                ByteArray[index++] = Convert.ToByte('x');
                // A tank number outside 0..255 makes Convert.ToByte throw, and the catch rethrows it.
                ByteArray[index++] = Convert.ToByte(numero_tanque);
                ByteArray[index++] = GetCheck(ByteArray);
                ByteArray[index++] = Convert.ToByte('>');
                if (this.ComunicacaoConcentrador("SC", 1, true, true))
                {
                    char sinalChk1 = System.Convert.ToChar(GetCheck((IList<byte>)BytesRecebidos));
                    char sinalChk2 = System.Convert.ToChar(BytesRecebidos[BytesRecebidos.Count - 2]);
                    string cmd = RetornoComunicacao.Substring(6, 2);
                    if (sinalChk1 == sinalChk2 && cmd.Equals("TK"))
                    {
                        char retorno = RetornoComunicacao[8];
                        return GetStatusProcessamento(retorno.ToString());
                    }
                }
                return EStatusComando.ErroNoProcessamento;

            }
            catch (Exception ex)
            {
                string mensagemErro;
                if (ex.Message.Contains("Erro:"))
                    mensagemErro = ex.Message;
                else
                    mensagemErro = operacao.GetMensagemDeErro(ex, "Erro ao confirmar a leitura de descarga", GetType().Namespace, GetType().ToString(), "SetConfirmaDescarga");

                throw new Exception(mensagemErro);
            }
        }

        #endregion
    }
}
