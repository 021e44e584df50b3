/*
 * Adds Porta and a DHCP flag to the four address fields of EnderecosIP; Porta is held as text, not
 * as a number.
 */
using System;
using System.Runtime.InteropServices;

namespace Quadatix.Estruturas_de_Dados
{
    [Guid("2F205C4E-4B64-4CE9-A898-C9479907D803")]
    public struct SConfiguracaoTCPIP
    {
        public string EnderecoIP;
        public string Porta;
        public string Gateway;
        public string DNS;
        public string Mascara;
        public bool DHCP;
    }
}
