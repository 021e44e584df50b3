/*
 * Typed counterpart of the all-string records: total_dinheiro, total_litros and PU are doubles,
 * registro an int, encerrante a long, value, integridade and checksum bools, and tag is an extra
 * string.
 */
using System;
using System.Runtime.InteropServices;

namespace Quadatix.Estruturas_de_Dados
{
    [Guid("5DEA5FD1-412A-418A-BAF2-5FDA164F1E8A")]
    public struct AbastFid
    {
        public bool value;
        public double total_dinheiro;
        public double total_litros;
        public double PU;
        public string tempo;
        public string canal;
        public string data;
        public string hora;
        public string st_full;
        public int registro;
        public long encerrante;
        public bool integridade;
        public bool checksum;
        public string tag;
    }
}
