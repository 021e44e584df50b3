/*
 * Pairs two strings, Bico and PPL, with no numeric parsing.
 */
using System;
using System.Runtime.InteropServices;

namespace Quadatix.Estruturas_de_Dados
{
    [Guid("EDE733DB-E5F5-4EF9-B5F1-305EFFBBEABE")]
    public struct stPPl
    {
        public string Bico;
        public string PPL;
    }
}
