namespace PellaRia.Properties
{
    using System.Drawing;

    /// <summary>
    /// The toolbar images. The art was not shipped, so each is a blank white 16x16 placeholder.
    /// </summary>
    internal static class Resources
    {
        internal static Bitmap Play { get { return Branco(); } }

        internal static Bitmap Pause { get { return Branco(); } }

        internal static Bitmap Atualizar { get { return Branco(); } }

        internal static Bitmap Relogio { get { return Branco(); } }

        private static Bitmap Branco()
        {
            Bitmap imagem = new Bitmap(16, 16);
            using (Graphics grafico = Graphics.FromImage(imagem))
            {
                grafico.Clear(Color.White);
            }
            return imagem;
        }
    }
}
