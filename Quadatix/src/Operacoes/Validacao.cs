namespace Operacoes.Classes
{
    /// <summary>
    /// Checks of the text that the legacy calls receive.
    /// </summary>
    public class Validacao
    {
        /// <summary>
        /// True when the text is not empty and holds decimal digits only, so "07" passes and
        /// "7a", " 7" and "" do not.
        /// </summary>
        public bool ValidaNumero(string valor)
        {
            if (string.IsNullOrEmpty(valor)) return false;

            foreach (char c in valor)
            {
                if (c < '0' || c > '9') return false;
            }
            return true;
        }
    }
}
