// Part of the stand-in for the fuel-pump controller (a device these machines lack): the card file.
using System.Collections.Generic;
using System.Linq;

namespace Quadatix.Stubs
{
    /// <summary>
    /// One registered card: code as eight hex digits, ten name bytes (NUL padded) and level.
    /// </summary>
    public class CartaoSimulado
    {
        public string Codigo = "";
        public byte[] Nome = new byte[10];
        public byte Nivel;
    }

    public partial class Controlador
    {
        /// <summary>Cards per type character ('f', 'c', 'm', 'v', 'd'), by address from 1.</summary>
        public readonly Dictionary<char, SortedDictionary<int, CartaoSimulado>> Cartoes =
            "fcmvd".ToDictionary(t => t, t => new SortedDictionary<int, CartaoSimulado>());

        /// <summary>Cards per batch of the LF/L4 lists.</summary>
        public int CartoesPorLote = 10;

        // Read cursors of the lists, by letters + type: the last address confirmed with 's'
        // and the last address of the batch sent and not yet confirmed.
        readonly Dictionary<string, int> cursorCartoes = new Dictionary<string, int>();
        readonly Dictionary<string, int> loteCartoes = new Dictionary<string, int>();

        partial void RegistrarCartoes()
        {
            Comandos["CC"] = q => CadastreCartao(q, "CC", false, false);
            Comandos["C1"] = q => CadastreCartao(q, "C1", true, false);
            Comandos["C2"] = q => CadastreCartao(q, "C2", true, true);

            // N1 / N3 / N4 by address: type, then the code (N1), code and name (N3), code, name
            // and level (N4); a free address answers a zero code.
            Comandos["N1"] = q => ConsulteCartao(q, "N1", 4);
            Comandos["N3"] = q => ConsulteCartao(q, "N3", 14);
            Comandos["N4"] = q => ConsulteCartao(q, "N4", 15);

            Comandos["N2"] = q =>
            {
                byte[] d = Dados(q);
                var cartoes = CartoesDoTipo((char)d[0]);
                int endereco = EnderecoDoCodigo(cartoes, CodigoDe(d, 1));
                var resposta = new List<byte> { d[0], (byte)(endereco >> 8), (byte)endereco };
                resposta.AddRange(Registro(endereco == 0 ? null : cartoes[endereco], 4));
                return Quadro("N2", resposta.ToArray());
            };

            Comandos["D1"] = q =>
            {
                byte[] d = Dados(q);
                var cartoes = CartoesDoTipo((char)d[0]);
                int endereco = EnderecoDoCodigo(cartoes, CodigoDe(d, 1));
                return Ack("D1", endereco != 0 && cartoes.Remove(endereco) ? 's' : 'p');
            };

            Comandos["D2"] = q =>
            {
                byte[] d = Dados(q);
                var cartoes = CartoesDoTipo((char)d[0]);
                return Ack("D2", cartoes != null && cartoes.Remove((d[1] << 8) + d[2]) ? 's' : 'p');
            };

            Comandos["D3"] = q =>
            {
                char tipo = (char)Dados(q)[0];
                if (tipo != 'T' && !Cartoes.ContainsKey(tipo)) return Ack("D3", 'p');
                foreach (var par in Cartoes)
                    if (tipo == 'T' || par.Key == tipo) par.Value.Clear();
                return Ack("D3", 's');
            };

            // LF / L4: [0] type, [1] 'I' (send the batch after the cursor) or 's' (confirm it).
            // Batch reply: 'L', count, then per card two address bytes and the record.
            Comandos["LF"] = q => ListeCartoes(q, "LF", 4);
            Comandos["L4"] = q => ListeCartoes(q, "L4", 14);
        }

        SortedDictionary<int, CartaoSimulado> CartoesDoTipo(char tipo)
        {
            SortedDictionary<int, CartaoSimulado> cartoes;
            return Cartoes.TryGetValue(tipo, out cartoes) ? cartoes : null;
        }

        /// <summary>The address of a code, 0 when it is not registered.</summary>
        static int EnderecoDoCodigo(SortedDictionary<int, CartaoSimulado> cartoes, string codigo)
        {
            return cartoes == null ? 0 : cartoes.FirstOrDefault(c => c.Value.Codigo == codigo).Key;
        }

        static string CodigoDe(byte[] d, int inicio)
        {
            return string.Concat(d.Skip(inicio).Take(4).Select(b => b.ToString("X2")));
        }

        /// <summary>The four bytes of a code of eight hex digits: "0012AB34" gives 00 12 AB 34.</summary>
        static byte[] BytesDoCodigo(string codigo)
        {
            return Enumerable.Range(0, 4).Select(i => System.Convert.ToByte(codigo.Substring(2 * i, 2), 16)).ToArray();
        }

        /// <summary>The first tamanho bytes of code (4), name (10) and level (1); zeros for no card.</summary>
        static IEnumerable<byte> Registro(CartaoSimulado c, int tamanho)
        {
            if (c == null) return new byte[tamanho];
            return BytesDoCodigo(c.Codigo).Concat(c.Nome).Concat(new[] { c.Nivel }).Take(tamanho);
        }

        /// <summary>
        /// CC / C1 / C2: [0] type, [1..4] code, then ten name bytes (C1, C2) and the level (C2).
        /// A code already registered keeps its address and takes the new name and level.
        /// </summary>
        byte[] CadastreCartao(byte[] q, string letras, bool comNome, bool comNivel)
        {
            byte[] d = Dados(q);
            var cartoes = CartoesDoTipo((char)d[0]);
            if (cartoes == null) return Ack(letras, 'p');

            string codigo = CodigoDe(d, 1);
            int endereco = EnderecoDoCodigo(cartoes, codigo);
            if (endereco == 0)
            {
                endereco = 1;
                while (cartoes.ContainsKey(endereco)) endereco++;
                cartoes[endereco] = new CartaoSimulado { Codigo = codigo };
            }
            CartaoSimulado cartao = cartoes[endereco];
            if (comNome) cartao.Nome = d.Skip(5).Take(10).ToArray();
            if (comNivel) cartao.Nivel = d[15];
            return Ack(letras, 's');
        }

        /// <summary>N1 / N3 / N4: [0] type, [1][2] address. Reply: type and the record.</summary>
        byte[] ConsulteCartao(byte[] q, string letras, int tamanho)
        {
            byte[] d = Dados(q);
            var cartoes = CartoesDoTipo((char)d[0]);
            CartaoSimulado cartao = null;
            if (cartoes != null) cartoes.TryGetValue((d[1] << 8) + d[2], out cartao);
            return Quadro(letras, new[] { d[0] }.Concat(Registro(cartao, tamanho)).ToArray());
        }

        byte[] ListeCartoes(byte[] q, string letras, int tamanho)
        {
            byte[] d = Dados(q);
            char tipo = (char)d[0];
            var cartoes = CartoesDoTipo(tipo);
            string chave = letras + tipo;
            int cursor, lote;
            cursorCartoes.TryGetValue(chave, out cursor);

            if (d[1] == 's')
            {
                // A repeated confirmation of the same batch is harmless.
                if (!loteCartoes.TryGetValue(chave, out lote)) return Ack(letras, 'p');
                cursorCartoes[chave] = lote;
                return Ack(letras, 's');
            }

            if (cartoes == null || d[1] != 'I') return Quadro(letras, (byte)'p');

            var proximos = cartoes.Where(c => c.Key > cursor).Take(CartoesPorLote).ToList();
            if (proximos.Count == 0)
            {
                cursorCartoes.Remove(chave);
                loteCartoes.Remove(chave);
                return Quadro(letras, (byte)'f');
            }

            loteCartoes[chave] = proximos.Last().Key;
            var resposta = new List<byte> { (byte)'L', (byte)proximos.Count };
            foreach (var c in proximos)
            {
                resposta.Add((byte)(c.Key >> 8));
                resposta.Add((byte)c.Key);
                resposta.AddRange(Registro(c.Value, tamanho));
            }
            return Quadro(letras, resposta.ToArray());
        }
    }
}
