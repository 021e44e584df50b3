/*
 * A short TipoServico, an int PortaServico and an ErroLeitura flag.
 */
using System;
using System.Runtime.InteropServices;

namespace Quadatix.Estruturas_de_Dados
{
    [Guid("4EC42330-7022-43B9-807F-32811D38EEDC")]
    public struct SQuadatixFrota3
    {
        public short TipoServico;
        public int PortaServico;
        public bool ErroLeitura;
    }
}
