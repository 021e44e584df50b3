// Stand-in for the fuel-pump controller (the concentrador), a device these machines lack. It
// answers the frames that Quadatix sends, written from the library's own frames, and keeps in
// memory the state those answers need. Each group of commands registers its handlers in its own
// file of this partial class.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Quadatix.Stubs
{
    public partial class Controlador
    {
        /// <summary>
        /// Controller number written at [2] of every reply.
        /// </summary>
        public int Numero = 1;

        /// <summary>
        /// Request letters to handler; a handler gets the whole request frame and returns the
        /// whole reply frame, or null for no answer.
        /// </summary>
        public readonly Dictionary<string, Func<byte[], byte[]>> Comandos = new Dictionary<string, Func<byte[], byte[]>>();

        public TimeSpan DiferencaRelogio;

        public readonly Dictionary<int, BicoSimulado> Bicos = new Dictionary<int, BicoSimulado>();

        public readonly List<AbastecimentoSimulado> Abastecimentos = new List<AbastecimentoSimulado>();

        public int ProximoEndereco = 1;

        public DateTime Agora { get { return DateTime.Now + DiferencaRelogio; } }

        public Controlador()
        {
            // The communication test is answered with no data.
            Comandos["TE"] = q => Quadro("TE");
            RegistrarConcentrador();
            RegistrarBicos();
            RegistrarPrecos();
            RegistrarAbastecimentos();
            RegistrarCartoes();
            RegistrarConfiguracoes();
            RegistrarTanques();
        }

        partial void RegistrarConcentrador();
        partial void RegistrarBicos();
        partial void RegistrarPrecos();
        partial void RegistrarAbastecimentos();
        partial void RegistrarCartoes();
        partial void RegistrarConfiguracoes();
        partial void RegistrarTanques();

        /// <summary>
        /// The reply to one whole request frame, or null when there is none: a wrong check or
        /// unknown letters get no answer.
        /// </summary>
        public byte[] Responder(byte[] quadro)
        {
            if (quadro.Length < 8 || quadro[quadro.Length - 2] != Check(quadro)) return null;

            Func<byte[], byte[]> comando;
            string letras = new string(new[] { (char)quadro[3], (char)quadro[4] });
            lock (this)
            {
                byte[] resposta = Comandos.TryGetValue(letras, out comando) ? comando(quadro) : null;
                // A set command acknowledged with success changed the state: one line in the log,
                // with the time from the controller's own clock.
                string descricao;
                if (resposta != null && resposta[3] == 'S' && resposta[4] == 'C' && resposta[8] == 's' && DescricoesDoLog.TryGetValue(letras, out descricao))
                {
                    byte primeiro = quadro[5] > 0 ? quadro[6] : (byte)0;
                    string linha = string.Format("{0:yyyy-MM-dd HH:mm:ss} {1}: {2}\r\n", Agora, letras, string.Format(descricao, primeiro, (char)primeiro));
                    Log = Log.Concat(System.Text.Encoding.UTF8.GetBytes(linha)).ToArray();
                }
                return resposta;
            }
        }

        /// <summary>
        /// XOR of every byte but the last two, as the library computes it.
        /// </summary>
        public static byte Check(IList<byte> quadro)
        {
            byte check = 0;
            for (int i = 0; i < quadro.Count - 2; i++) check ^= quadro[i];
            return check;
        }

        public byte[] Quadro(string letras, params byte[] dados)
        {
            byte[] quadro = new byte[8 + dados.Length];
            quadro[0] = (byte)'<';
            quadro[1] = (byte)'C';
            quadro[2] = (byte)Numero;
            quadro[3] = (byte)letras[0];
            quadro[4] = (byte)letras[1];
            quadro[5] = (byte)dados.Length;
            Array.Copy(dados, 0, quadro, 6, dados.Length);
            quadro[quadro.Length - 2] = Check(quadro);
            quadro[quadro.Length - 1] = (byte)'>';
            return quadro;
        }

        public byte[] Ack(string letras, char status)
        {
            return Quadro("SC", (byte)letras[0], (byte)letras[1], (byte)status);
        }

        public static byte[] Dados(byte[] quadro)
        {
            byte[] dados = new byte[quadro[5]];
            Array.Copy(quadro, 6, dados, 0, dados.Length);
            return dados;
        }

        public static byte ParaBCD(int valor)
        {
            return (byte)(((valor / 10 % 10) << 4) | (valor % 10));
        }

        public static int DeBCD(byte valor)
        {
            return ((valor >> 4) * 10) + (valor & 0x0F);
        }
    }

    public class BicoSimulado
    {
        public int Numero, Slot, Canal, EnderecoLogico, PosicaoFisica, PosicaoLogica, VirgulaPU = 3, Nivel;
        public byte Modelo, Modo;
        public string Template = "";
        public bool ComLeitor;
        public int IDCPU, PortaCPU;
        public char Status = 'L';

        /// <summary>
        /// Unit price per level, as integer digits with VirgulaPU decimals; level 0 is the plain price.
        /// </summary>
        public Dictionary<int, long> Precos = new Dictionary<int, long>();

        /// <summary>
        /// Totals: litres in millilitres, money in centavos.
        /// </summary>
        public long EncerranteLitros, EncerranteValor;

        /// <summary>
        /// Code of the card at the reader (8 hex digits), empty when none.
        /// </summary>
        public string Cartao = "";
        public double ValorNaBomba, LitrosNaBomba;
    }

    public class AbastecimentoSimulado
    {
        public int Endereco, Bico;
        public long Valor, Litros, PrecoUnitario;
        public int CasasPU = 3;
        public long EncerranteInicial, EncerranteFinal, EncerranteValor;
        public DateTime Data;
        public string CartaoFuncionario = "", CartaoCliente = "", CartaoVeiculo = "", CartaoMotorista = "";
        public char Status = '?';
        public int Tempo;
    }
}
