/*
 * Four address strings; unlike SConfiguracaoTCPIP, it has no Porta and no DHCP flag.
 */
namespace Quadatix.Estruturas_de_Dados
{
    public struct EnderecosIP
    {
        public string EnderecoIP;
        public string Gateway;
        public string DNS;
        public string Mascara;
    }
}
