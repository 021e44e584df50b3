/*
 * Forwards each legacy MFX call, with its arguments unchanged, to the ComunicacaoDelphi that
 * Legado creates on first use and then keeps, and returns whatever that object returns. That
 * object is built with this instance, so both faces share one object's settings and link state.
 */
using Quadatix.Enumeracoes;
using Quadatix.Estruturas_de_Dados;

namespace Quadatix.Classes
{
    /// <summary>
    /// Legacy calls whose bodies ComunicacaoDelphi holds. They are answered by a
    /// ComunicacaoDelphi over this same Comunicacao, so both faces give the same result.
    /// </summary>
    public partial class Comunicacao : Interfaces.IComunicacaoQuadatix, Interfaces.IComunicacao
    {
        #region Métodos MFX

        /// <summary>
        /// The first of these calls creates the ComunicacaoDelphi, and every later call reuses it.
        /// </summary>
        public MultiStatus LeStatus() { return Legado.LeStatus(); }

        public StStatus2 LeStatusVB() { return Legado.LeStatusVB(); }

        public string LeSTEncerrante(string modo, string bico) { return Legado.LeSTEncerrante(modo, bico); }

        public string LeStReduzida() { return Legado.LeStReduzida(); }

        public string LeStRegistro(int endereco) { return Legado.LeStRegistro(endereco); }

        public string LeStringAb(ref string dados) { return Legado.LeStringAb(ref dados); }

        public string LeStringAbVB() { return Legado.LeStringAbVB(); }

        /// <summary>
        /// dados goes by reference, so whatever Legado writes into it reaches the caller.
        /// </summary>
        public void LeStringX(ref Retorno2 dados) { Legado.LeStringX(ref dados); }

        public stEncerrante LeStructEncerrante(string modo, string bico) { return Legado.LeStructEncerrante(modo, bico); }

        public stPPl LeStructPPL(string bico) { return Legado.LeStructPPL(bico); }

        public void LeStructSt(ref Abast2 dados) { Legado.LeStructSt(ref dados); }

        public StStatus LeStStatus() { return Legado.LeStStatus(); }

        public string LeStStatus2() { return Legado.LeStStatus2(); }

        public string LeStatusTodosBicos() { return Legado.LeStatusTodosBicos(); }

        public OnLine LeVisualizacao() { return Legado.LeVisualizacao(); }

        public Error Preset(string bico, double valor) { return Legado.Preset(bico, valor); }

        /// <summary>
        /// This returns nothing, so the outcome reaches the caller only through status, which is
        /// passed by reference.
        /// </summary>
        public void RefAltPreco(string bico, double preco, byte decimais, ref Error status) { Legado.RefAltPreco(bico, preco, decimais, ref status); }

        public void RefAutoLibera(string bico, ref Error status) { Legado.RefAutoLibera(bico, ref status); }

        public void RefBloqueiaBico(string bico, ref Error status) { Legado.RefBloqueiaBico(bico, ref status); }

        public bool SetClock(string dados) { return Legado.SetClock(dados); }

        #endregion
    }
}
