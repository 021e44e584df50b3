/*
 * Typed record: total_dinheiro, total_litros, PU and encerrante are doubles, registro is an int,
 * and there are three bools; AbastFid has these same fields but stores encerrante as a long and
 * adds tag.
 */
using System;
using System.Runtime.InteropServices;

namespace Quadatix.Estruturas_de_Dados
{
    [Guid("5AA09669-0707-4526-A09F-8E8BB31F4E25")]
    public struct abast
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
        public double encerrante;
        public bool integridade;
        public bool checksum;
    }
}
