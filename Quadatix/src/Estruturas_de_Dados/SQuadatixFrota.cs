/*
 * Settings record in which ten of the eighteen fields are shorts rather than bools, so each can
 * hold any value from -32768 to 32767; PortaFTP is the only int, the FTP server and user are
 * separate strings, and ErroLeitura is a bool.
 */
using System;
using System.Runtime.InteropServices;

namespace Quadatix.Estruturas_de_Dados
{
    [Guid("F8256E1B-F719-4620-B295-00018AC02EEB")]
    public struct SQuadatixFrota
    {
        public string NomeEstabelecimento;
        public string UsuarioFTP;
        public string SenhaFTP;
        public short UtilizaImpressora;
        public string LinhaCabecalho;
        public string LinhaRodape;
        public short TipoTeclado;
        public short EntradaDeKm;
        public short ValidarVeiculo;
        public short Requisicao;
        public short LeituraTAGFuncionario;
        public short LeituraTAGVeiculo;
        public short DigitaPlacaOuPrefixo;
        public short ImprimirValorePU;
        public short EntradaDeProduto;
        public string ServidorFTP;
        public int PortaFTP;
        public bool ErroLeitura;
    }
}
