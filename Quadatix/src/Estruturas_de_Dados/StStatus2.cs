/*
 * Holds a string array, null until assigned; its field name contains non-ASCII letters.
 */
using System;
using System.Runtime.InteropServices;

namespace Quadatix.Estruturas_de_Dados
{
    [Guid("A6D029A1-B83C-4DBA-8F97-81564007E154")]
    public struct StStatus2
    {
        public string[] Posição;
    }
}
