/*
 * Groups eleven short settings and one bool; the two version fields, VersaoArquivoAbs and
 * VersaoArquivoCad, are shorts as well, so they cannot hold values above 32767.
 */
using System;
using System.Runtime.InteropServices;


namespace Quadatix.Estruturas_de_Dados
{
    /// <summary>
    /// Uses short options like SQuadatixFrota; ErroLeitura marks a failed read.
    /// </summary>
    [Guid("FF307DF6-7DD1-46B2-8943-155E19F0A5E0")]
    public struct SQuadatixFrota2
    {
        public short VersaoArquivoAbs;
        public short LeituraTAGMot;
        public short EntradaTecladoMot;
        public short ValidaMot;
        public short HabControleKm;
        public short ModoKm;
        public short TravaKmInvalido;
        public short Digita2Km;
        public short SalvaXLS;
        public short SalvaHIR;
        public short VersaoArquivoCad;
        public bool ErroLeitura;
    }
}
