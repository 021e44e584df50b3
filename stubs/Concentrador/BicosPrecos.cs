// Part of the stand-in for the fuel-pump controller (a device these machines lack): prices, locks, presets and totals.
using System.Collections.Generic;

namespace Quadatix.Stubs
{
    public partial class Controlador
    {
        /// <summary>
        /// Price-by-card mode as T0 writes it and T1 reads it.
        /// </summary>
        public bool PrecoPorCartaoAtivo;
        public byte ModoPrecoPorCartao;

        partial void RegistrarPrecos()
        {
            // Gets answer under their own letters; an unknown nozzle gets the one byte 'p'.
            Comandos["EB"] = q =>
            {
                BicoSimulado b = BicoPedido(q);
                if (b == null) return Quadro("EB", (byte)'p');
                var r = new List<byte> { (byte)b.Numero };
                r.AddRange(DigitosBCD(b.EncerranteLitros, 6));
                r.AddRange(DigitosBCD(b.EncerranteValor, 6));
                return Quadro("EB", r.ToArray());
            };
            Comandos["PB"] = q => RespostaDePreco("PB", BicoPedido(q), 0, false);
            Comandos["T2"] = q => RespostaDePreco("T2", BicoPedido(q), Dados(q)[1], true);
            Comandos["T1"] = q => Quadro("T1", (byte)(PrecoPorCartaoAtivo ? 1 : 0), ModoPrecoPorCartao);

            // Sets answer with an "SC" acknowledgement.
            Comandos["T0"] = q =>
            {
                byte[] d = Dados(q);
                if (d[0] > 1) return Ack("T0", 'p');
                PrecoPorCartaoAtivo = d[0] == 1;
                ModoPrecoPorCartao = d[1];
                return Ack("T0", 's');
            };
            Comandos["PS"] = q => GraveOPreco("PS", q, 0);
            Comandos["T3"] = q => GraveOPreco("T3", q, Dados(q)[5]);
            Comandos["DB"] = q => MudeOStatus("DB", q, 'L');
            Comandos["BB"] = q => MudeOStatus("BB", q, 'B');
            Comandos["PV"] = q =>
            {
                BicoSimulado b = BicoPedido(q);
                return Ack("PV", b == null ? 'p' : Abasteca(b, LeiaDigitosBCD(Dados(q), 1, 4), 0, null, null));
            };
            Comandos["PL"] = q =>
            {
                BicoSimulado b = BicoPedido(q);
                return Ack("PL", b == null ? 'p' : Abasteca(b, 0, LeiaDigitosBCD(Dados(q), 1, 4) * 1000, null, null));
            };
            Comandos["LA"] = q =>
            {
                byte[] d = Dados(q);
                return Ack("LA", Libere(BicoPedido(q), (char)d[1], LeiaDigitosBCD(d, 2, 4), LeiaDigitosBCD(d, 6, 4), null, null));
            };
            Comandos["LI"] = q =>
            {
                byte[] d = Dados(q);
                string id = ((d[1] << 8) | d[2]).ToString("X8");
                return Ack("LI", Libere(BicoPedido(q), (char)d[4], LeiaDigitosBCD(d, 5, 4), LeiaDigitosBCD(d, 9, 4), (char)d[3], id));
            };
        }

        /// <summary>
        /// The configured nozzle named by the request's first data byte, or null.
        /// </summary>
        BicoSimulado BicoPedido(byte[] quadro)
        {
            BicoSimulado b;
            return Bicos.TryGetValue(Dados(quadro)[0], out b) ? b : null;
        }

        /// <summary>
        /// Nozzle, price in four BCD bytes, its decimals and, for T2, the level. A level without a
        /// price reads 0.
        /// </summary>
        byte[] RespostaDePreco(string letras, BicoSimulado b, int nivel, bool comNivel)
        {
            if (b == null) return Quadro(letras, (byte)'p');
            long preco;
            b.Precos.TryGetValue(nivel, out preco);
            var r = new List<byte> { (byte)b.Numero };
            r.AddRange(DigitosBCD(preco, 4));
            r.Add((byte)b.VirgulaPU);
            if (comNivel) r.Add((byte)nivel);
            return Quadro(letras, r.ToArray());
        }

        byte[] GraveOPreco(string letras, byte[] quadro, int nivel)
        {
            BicoSimulado b = BicoPedido(quadro);
            if (b == null) return Ack(letras, 'p');
            b.Precos[nivel] = LeiaDigitosBCD(Dados(quadro), 1, 4);
            return Ack(letras, 's');
        }

        byte[] MudeOStatus(string letras, byte[] quadro, char status)
        {
            BicoSimulado b = BicoPedido(quadro);
            if (b == null) return Ack(letras, 'p');
            b.Status = status;
            return Ack(letras, 's');
        }

        /// <summary>
        /// LA/LI: 'N' refuses (the nozzle is locked); 'O' and 'S' release it, and with a limit the
        /// release ends as a fueling up to the lower of the two limits. campo names the card field
        /// that gets id (LI).
        /// </summary>
        char Libere(BicoSimulado b, char acao, long valor, long litros, char? campo, string id)
        {
            if (b == null || (acao != 'N' && acao != 'O' && acao != 'S')) return 'p';
            if (campo.HasValue && "FCVM".IndexOf(campo.Value) < 0) return 'p';
            if (acao == 'N')
            {
                b.Status = 'B';
                return 's';
            }
            if (valor == 0 && litros == 0)
            {
                b.Status = 'L';
                return 's';
            }
            return Abasteca(b, valor, litros * 1000, campo, id);
        }

        /// <summary>
        /// A preset ends at once as a fueling waiting to be read. valor (centavos) and ml are the
        /// limits, 0 none; litres follow from value / unit price, value from litres * unit price,
        /// and with both the lower volume wins. A locked nozzle or one without a price answers 'r'.
        /// </summary>
        char Abasteca(BicoSimulado b, long valor, long ml, char? campo, string id)
        {
            long preco;
            if (b.Status == 'B' || !b.Precos.TryGetValue(0, out preco) || preco <= 0) return 'r';
            if (valor == 0 && ml == 0) return 'p';

            // One unit of the price is 1 / 10^VirgulaPU per litre, so centavos * 10 * 10^casas / preco is ml.
            long escala = 10;
            for (int i = 0; i < b.VirgulaPU; i++) escala *= 10;
            if (valor > 0)
            {
                long mlDoValor = (valor * escala + preco / 2) / preco;
                if (ml == 0 || mlDoValor < ml) ml = mlDoValor;
                else valor = 0;
            }
            if (valor == 0) valor = (ml * preco + escala / 2) / escala;

            var a = new AbastecimentoSimulado
            {
                Endereco = ProximoEndereco++,
                Bico = b.Numero,
                Valor = valor,
                Litros = ml,
                PrecoUnitario = preco,
                CasasPU = b.VirgulaPU,
                EncerranteInicial = b.EncerranteLitros,
                EncerranteFinal = b.EncerranteLitros + ml,
                EncerranteValor = b.EncerranteValor + valor,
                Data = Agora,
                CartaoCliente = b.Cartao,
                Status = '?'
            };
            if (campo == 'F') a.CartaoFuncionario = id;
            if (campo == 'C') a.CartaoCliente = id;
            if (campo == 'V') a.CartaoVeiculo = id;
            if (campo == 'M') a.CartaoMotorista = id;
            // The ID of LiberaAbasteceID is also the one the PT read gives.
            if (id != null) IDsAbastecimentos[a.Endereco] = System.Convert.ToInt32(id, 16);
            Abastecimentos.Add(a);

            b.EncerranteLitros = a.EncerranteFinal;
            b.EncerranteValor = a.EncerranteValor;
            b.ValorNaBomba = valor / 100.0;
            b.LitrosNaBomba = ml / 1000.0;
            return 's';
        }

        /// <summary>
        /// A number as BCD pairs in the given bytes, high digits first: 2599 in four bytes is 00 00 25 99.
        /// </summary>
        static byte[] DigitosBCD(long valor, int bytes)
        {
            var r = new byte[bytes];
            for (int i = bytes - 1; i >= 0; i--, valor /= 100) r[i] = ParaBCD((int)(valor % 100));
            return r;
        }

        static long LeiaDigitosBCD(byte[] dados, int inicio, int bytes)
        {
            long v = 0;
            for (int i = 0; i < bytes; i++) v = v * 100 + DeBCD(dados[inicio + i]);
            return v;
        }
    }
}
