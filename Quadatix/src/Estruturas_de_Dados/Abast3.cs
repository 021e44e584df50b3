/*
 * Same all-string record as Abast2, with an extra id field between encerrante and integridade for
 * fourteen fields; a default instance has every field null.
 */
using System;
using System.Runtime.InteropServices;

namespace Quadatix.Estruturas_de_Dados
{
    [Guid("C44C11F6-5211-4EA0-88BB-7B12651D05E4")]
    public struct Abast3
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
        public string id;
        public string integridade;
        public string checksum;
    }
}
