using System;
using System.Runtime.InteropServices;

namespace Quadatix.Enumeracoes
{
    /// <summary>
    /// Values are character codes and case matters, so 'p' (112) and 'P' (80) are different states.
    /// </summary>
    [Guid("2849FB4A-3151-4BDE-AC30-0E6C7168278A")]
    public enum EStatusBico
    {
        #region Status Informados pelo Concentrador

        /// <summary>
        /// No caso do Varese, ValvulaFechada(False) + SensorDeClipEstar(False) + PacoteValido(False)
        /// </summary>
        Livre = 'L', //76,

        /// <summary>
        /// No caso do Varese, ValvulaAberta(True) + SensorDeClipEstar(True) ou ValvulaFechada(False) + SensorDeClip(True) 
        /// + (PacoteValido(True) ou PacoteValido(False)) 
        /// </summary>
        Ocupado = 'O', // 79,

        /// <summary>
        /// Em alguns modelos, o Concentrador sinaliza 'z'. No Varese, Não sinaliza.
        /// </summary>
        SemComunicacao = 'D', // 68, 

        /// <summary>
        /// Em alguns modelos, o Concentrador sinaliza 'F' ou 'j'
        /// </summary>
        LivreBloqueada = 'E', // 69,

        /// <summary>
        /// Em alguns modelos, o Concentrador sinaliza 'e'
        /// </summary>
        OcupadaBloqueada = 'P', // 80, 

        #endregion

        #region Status Controle Interno

        /// <summary>
        /// These internal letters differ from the five concentrator letters above, so one status
        /// character maps to one state. 'f' (102) is not the 'F' that some concentrators send for
        /// LivreBloqueada.
        /// </summary>
        SolicitandoLiberacaoSemCartao = 'S', // 83,
        SolicitandoLiberacaoComCartao = 'C', // 67,
        Inexistente = 'p', //112,
        Bloqueado = 'B', // 66,
        NaoConfigurado = 'N', // 78,
        SemConfiguracao = 'f', //102,
        SemComunicacaoRadio = 'H' //72

        #endregion
    }
}
