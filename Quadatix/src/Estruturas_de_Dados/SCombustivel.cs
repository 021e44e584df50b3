/*
 * Record with an int Codigo, a string Descricao, an int Grupo and an ErroLeitura flag that
 * defaults to false.
 */
using System;
using System.Runtime.InteropServices;

namespace Quadatix.Estruturas_de_Dados
{
    [Guid("039F9F40-59EA-4315-98DE-EE97D2644119")]
    public struct SCombustivel
    {
        public int Codigo;
        public string Descricao;
        public bool ErroLeitura;
        public int Grupo;
    }
}
