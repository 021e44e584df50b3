/*
 * Record of thirteen fields, all strings, so no value is parsed or checked here; compared with
 * Abast3 it lacks only the id field, and a default instance has every field null.
 */
using System;
using System.Runtime.InteropServices;

namespace Quadatix.Estruturas_de_Dados
{
    [Guid("5277C6F4-BF25-4A2A-B3A5-49A617EEF2DE")]
    public struct Abast2
    {
        public string value;
        public string total_dinheiro;
        public string total_litros;
        public string PU;
        public string tempo;
        public string canal;
        public string data;
        public string hora;
        public string st_full;
        public string registro;
        public string encerrante;
        public string integridade;
        public string checksum;
    }
}
