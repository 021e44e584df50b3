/*
 * Record with start and end dates and times as strings, tank number and volumes as ints, and
 * temperatures as strings; the bool flags ErroLeitura and SemDescargas default to false.
 */
using System;
using System.Runtime.InteropServices;

namespace Quadatix.Estruturas_de_Dados
{
    [Guid("03828649-617B-471A-B070-10E9818893F6")]
    public struct Descarga
    {
        public string data_inicio;
        public string hora_inicio;
        public string data_fim;
        public string hora_fim;
        public int numero_tanque;
        public int volume_descarga;
        public int volume_inicial;
        public int volume_final;
        public string temperatura_inic;
        public string temperatura_fim;
        public int volume_escoado;
        public int duracao_seg;
        public bool ErroLeitura;
        public bool SemDescargas;
    }
}
