// Part of the stand-in for the fuel-pump controller (a device these machines lack): its fueling records.
using System.Collections.Generic;
using System.Linq;

namespace Quadatix.Stubs
{
    public partial class Controlador
    {
        /// <summary>
        /// The ID each record was released with, by record address (the PT read answers it; 0
        /// when none was given).
        /// </summary>
        public readonly Dictionary<int, int> IDsAbastecimentos = new Dictionary<int, int>();

        /// <summary>
        /// Records stay in order. Reading changes nothing, so a record read twice without a
        /// confirmation comes back the same. AB, AT and AN take the first record not erased
        /// ('?' or '='); AS the first not yet read ('?'); AM the record at an address, whatever
        /// its status. CA erases ('<'), CN marks read ('='); both answer 'p' for an address that
        /// holds no record and 'r' for one already erased. AA clears the memory.
        /// </summary>
        partial void RegistrarAbastecimentos()
        {
            Comandos["AB"] = q => Dados(q).Length == 1 ? QuadroDoAbastecimento("AB", PrimeiroAbastecimentoNaoApagado(), Dados(q)[0] == 'P', false) : null;
            Comandos["AT"] = q => QuadroDoAbastecimento("AT", PrimeiroAbastecimentoNaoApagado(), false, true);
            Comandos["AS"] = q => QuadroDoAbastecimento("AS", Abastecimentos.FirstOrDefault(a => a.Status == '?'), false, false);
            Comandos["AM"] = q => Dados(q).Length == 4 ? QuadroDoAbastecimento("AM", AbastecimentoNoEndereco(Dados(q)), true, false) : null;
            Comandos["AN"] = q =>
            {
                AbastecimentoSimulado a = PrimeiroAbastecimentoNaoApagado();
                return a == null ? Quadro("AN", (byte)'Z') : Quadro("AN", InteiroBigEndian(a.Endereco, 4));
            };
            Comandos["CA"] = q => ConfirmeAbastecimento("CA", Dados(q), '<');
            Comandos["CN"] = q => ConfirmeAbastecimento("CN", Dados(q), '=');
            Comandos["AA"] = q =>
            {
                Abastecimentos.Clear();
                return Ack("AA", 's');
            };
        }

        private AbastecimentoSimulado PrimeiroAbastecimentoNaoApagado()
        {
            return Abastecimentos.FirstOrDefault(a => a.Status == '?' || a.Status == '=');
        }

        private AbastecimentoSimulado AbastecimentoNoEndereco(byte[] endereco)
        {
            int numero = (endereco[0] << 24) | (endereco[1] << 16) | (endereco[2] << 8) | endereco[3];
            return Abastecimentos.FirstOrDefault(a => a.Endereco == numero);
        }

        private byte[] ConfirmeAbastecimento(string letras, byte[] endereco, char novoStatus)
        {
            if (endereco.Length != 4) return Ack(letras, 'p');

            AbastecimentoSimulado a = AbastecimentoNoEndereco(endereco);
            if (a == null) return Ack(letras, 'p');
            if (a.Status == '<') return Ack(letras, 'r');

            a.Status = novoStatus;
            return Ack(letras, 's');
        }

        /// <summary>
        /// The record in the library's layout (Comunicacao.Abastecimento.cs), or a single 'Z'
        /// when there is none.
        /// </summary>
        private byte[] QuadroDoAbastecimento(string letras, AbastecimentoSimulado a, bool comEncerrantes, bool comID)
        {
            if (a == null) return Quadro(letras, (byte)'Z');

            BicoSimulado bico;
            var dados = new List<byte> { (byte)a.Status };
            dados.AddRange(InteiroBigEndian(a.Endereco, 4));
            dados.Add((byte)a.Bico);
            dados.Add((byte)(Bicos.TryGetValue(a.Bico, out bico) ? bico.Canal : 0));
            dados.AddRange(new[] { a.Data.Year % 100, a.Data.Month, a.Data.Day, a.Data.Hour, a.Data.Minute, a.Data.Second }.Select(ParaBCD));
            dados.AddRange(DigitosBCD(a.Valor, 4));
            dados.AddRange(DigitosBCD(a.Litros, 4));
            dados.AddRange(DigitosBCD(a.PrecoUnitario, 4));
            dados.Add((byte)a.CasasPU);
            dados.AddRange(DigitosBCD(a.EncerranteFinal, 5));
            foreach (string cartao in new[] { a.CartaoFuncionario, a.CartaoCliente, a.CartaoVeiculo, a.CartaoMotorista })
                dados.AddRange(BytesDoCodigo((cartao ?? "").PadLeft(8, '0')));
            dados.AddRange(InteiroBigEndian(a.Tempo, 2));

            if (comEncerrantes)
            {
                dados.AddRange(DigitosBCD(a.EncerranteInicial, 5));
                dados.AddRange(DigitosBCD(a.EncerranteValor, 5));
            }

            if (comID)
            {
                int id;
                IDsAbastecimentos.TryGetValue(a.Endereco, out id);
                dados.AddRange(InteiroBigEndian(id, 2));
            }

            return Quadro(letras, dados.ToArray());
        }

        /// <summary>
        /// A whole number as big-endian bytes, high byte first: 258 in 2 bytes is 01 02.
        /// </summary>
        private static byte[] InteiroBigEndian(long valor, int bytes)
        {
            var inteiro = new byte[bytes];
            for (int i = bytes - 1; i >= 0; i--, valor >>= 8)
                inteiro[i] = (byte)valor;
            return inteiro;
        }
    }
}
