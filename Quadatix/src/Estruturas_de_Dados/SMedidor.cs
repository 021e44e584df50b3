/*
 * Per-tank record: volumes and levels are whole ints and temperature is a double; the four bool
 * flags default to false, so a default instance has TanqueAtivo false and no error set.
 */
using System;
using System.Runtime.InteropServices;

namespace Quadatix.Estruturas_de_Dados
{
    [Guid("D2C27ADF-BDFA-4F14-8770-564779934AF6")]
    public struct SMedidor
    {
        public int NumeroTanque;
        public string Combustivel;
        public int TotalLitros;
        public int CombustivelLitros;
        public int CombustivelMilimetros;
        public int AguaLitros;
        public int AguaMilimetros;
        public int EspacoLivre;
        public double CombustivelTemperatura;
        public bool ErroLeitura;
        public bool SemComunicacao;
        public bool TanqueAtivo;
        public bool SemTabela;
    }
}
