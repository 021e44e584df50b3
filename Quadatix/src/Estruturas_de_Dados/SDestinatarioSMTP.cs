/*
 * Record with an int Codigo, a single-char Tipo and an Email string.
 */
using System;
using System.Runtime.InteropServices;

namespace Quadatix.Estruturas_de_Dados
{
    [Guid("AAD2F293-35EC-47E2-9ED9-49992A7156DA")]
    public struct SDestinatarioSMTP
    {
        public int Codigo;
        public char Tipo;
        public string Email;
    }
}
