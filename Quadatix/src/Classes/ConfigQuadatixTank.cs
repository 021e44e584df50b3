/*
 * Mutable holder implementing IConfigQuadatixTank: two short values, Canal and Protocolo, plus an
 * Erro flag.
 */
using Quadatix.Interfaces;

namespace Quadatix.Classes
{
    public class ConfigQuadatixTank : IConfigQuadatixTank 
    {
        public short Canal { get; set; }
        public short Protocolo { get; set; }
        public bool Erro { get; set; }
    }
}
