/*
 * Configuration record whose Porta is a string, so any conversion to a number is left to its user;
 * Autenticacao is the only bool.
 */
using System;
using System.Runtime.InteropServices;

namespace Quadatix.Estruturas_de_Dados
{
    [Guid("CBF16FB7-3CCB-4572-8C9E-6BF6A33A9D1B")]
    public struct SConfiguracaoEmail
    {
        public string Endereco;
        public string Porta;
        public string Usuario;
        public string Senha;
        public bool Autenticacao;
        public string IdentificacaoPosto;
    }
}
