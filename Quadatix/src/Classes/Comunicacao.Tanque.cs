namespace Quadatix.Classes
{
    using Quadatix.Enumeracoes;
    using System;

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
                SetInicioDoFrame("TK", 2);
                ByteArray[6] = Convert.ToByte('x');
                // A tank number outside 0..255 makes Convert.ToByte throw, and the catch rethrows it.
                ByteArray[7] = Convert.ToByte(numero_tanque);
                SetFimDoFrame();

                return AguardeConfirmacaoDoConcentrador("TK");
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
