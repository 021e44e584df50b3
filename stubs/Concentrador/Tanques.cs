// Part of the stand-in for the fuel-pump controller (a device these machines lack): tanks, meters,
// deliveries, environment sensors and the Quadatix Frota settings and records, answered in the
// layouts that Comunicacao.SensoresTanquesEFrota.cs and Comunicacao.LegadoTabelasEFrota.cs read.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Quadatix.Stubs
{
    public partial class Controlador
    {
        #region Estado

        // Tanks by number. A number that is not here answers as inactive ('I').
        public readonly Dictionary<int, TanqueSimulado> Tanques = new Dictionary<int, TanqueSimulado>();
        // Meters by number. A number that is not here gets no answer.
        public readonly Dictionary<int, MedidorSimulado> Medidores = new Dictionary<int, MedidorSimulado>();
        // The character the meters test answers: 'O' means the meters answered.
        public char TesteMedidores = 'O';
        // The delivery waiting to be read and confirmed; null = none (the read answers 'Z').
        public DescargaSimulada DescargaPendente;
        // Nozzle -> tank table, one entry per nozzle index 0..99.
        public readonly int[] BicosTanques = new int[100];
        // Environment sensors by address.
        public readonly Dictionary<int, SensorSimulado> Sensores = new Dictionary<int, SensorSimulado>();
        // The ten fleet settings in SetQuadatixFrota2's order (VersaoArquivoAbs ... SalvaHIR).
        public readonly byte[] Frota = new byte[10];
        // The fleet server's service type and port (SetQuadatixFrota3).
        public int FrotaTipoServico, FrotaPortaServico;
        // Fleet records waiting to be read, oldest first. Each begins with the six bytes its
        // confirmation carries: file letter, version and the 4-byte big-endian ID.
        public readonly List<byte[]> RegistrosFrota = new List<byte[]>();

        #endregion

        partial void RegistrarTanques()
        {
            // Day, month, two-digit year, hour, minute, second in BCD, as GetDescarga reads them.
            byte[] DataBCD(DateTime d)
            {
                return new[] { ParaBCD(d.Day), ParaBCD(d.Month), ParaBCD(d.Year % 100), ParaBCD(d.Hour), ParaBCD(d.Minute), ParaBCD(d.Second) };
            }

            #region TK: tanques, descargas e sensores

            Comandos["TK"] = q =>
            {
                byte[] d = Dados(q);
                if (d.Length == 0)
                    return null;
                switch ((char)d[0])
                {
                    case 'L':
                        {
                            // Full: 'L', tank, litres (4), fuel mm (2), water mm (2), temperature in
                            // tenths (2). Short: 'L' and the mode letter at [7].
                            TanqueSimulado t;
                            if (d.Length < 2)
                                return null;
                            if (!Tanques.TryGetValue(d[1], out t))
                                return Quadro("TK", (byte)'L', (byte)'I');
                            if (t.Modo == 'V' || t.Modo == 'T' || t.Modo == 'I')
                                return Quadro("TK", (byte)'L', (byte)t.Modo);
                            var dados = new List<byte> { (byte)'L', d[1] };
                            dados.AddRange(InteiroBigEndian(t.Litros, 4));
                            dados.AddRange(InteiroBigEndian(t.CombustivelMm, 2));
                            dados.AddRange(InteiroBigEndian(t.AguaMm, 2));
                            dados.AddRange(InteiroBigEndian(t.Temperatura, 2));
                            return Quadro("TK", dados.ToArray());
                        }
                    case 'X':
                        {
                            // 38 data bytes: 'X', tank, start, end, delivered, initial and final
                            // volumes, start and end temperatures, volume escoado, duration.
                            var ds = DescargaPendente;
                            if (ds == null)
                                return Quadro("TK", (byte)'Z');
                            var dados = new List<byte> { (byte)'X', (byte)ds.Tanque };
                            dados.AddRange(DataBCD(ds.Inicio));
                            dados.AddRange(DataBCD(ds.Fim));
                            dados.AddRange(InteiroBigEndian(ds.Volume, 4));
                            dados.AddRange(InteiroBigEndian(ds.VolumeInicial, 4));
                            dados.AddRange(InteiroBigEndian(ds.VolumeFinal, 4));
                            dados.AddRange(InteiroBigEndian(ds.TemperaturaInicial, 2));
                            dados.AddRange(InteiroBigEndian(ds.TemperaturaFinal, 2));
                            dados.AddRange(InteiroBigEndian(ds.VolumeEscoado, 4));
                            dados.AddRange(InteiroBigEndian(ds.DuracaoSegundos, 4));
                            return Quadro("TK", dados.ToArray());
                        }
                    case 'x':
                        // Confirms the waiting delivery of that tank.
                        if (d.Length < 2 || DescargaPendente == null || DescargaPendente.Tanque != d[1])
                            return Ack("TK", 'p');
                        DescargaPendente = null;
                        return Ack("TK", 's');
                    case 'b':
                        {
                            // 'b', address, then 'N' (no record) or channel, serial (2) and name (12).
                            SensorSimulado s;
                            if (d.Length < 2)
                                return null;
                            if (!Sensores.TryGetValue(d[1], out s))
                                return Quadro("TK", (byte)'b', d[1], (byte)'N');
                            var dados = new List<byte> { (byte)'b', d[1], (byte)s.Canal };
                            dados.AddRange(InteiroBigEndian(s.NumeroSerie, 2));
                            dados.AddRange(Enumerable.Range(0, 12).Select(i => i < s.Nome.Length ? (byte)s.Nome[i] : (byte)0));
                            return Quadro("TK", dados.ToArray());
                        }
                    case 'B':
                        // 'B', address, channel, serial (2), name (12, NUL padded).
                        if (d.Length < 17)
                            return Ack("TK", 'p');
                        Sensores[d[1]] = new SensorSimulado
                        {
                            Endereco = d[1],
                            Canal = d[2],
                            NumeroSerie = (d[3] << 8) + d[4],
                            Nome = new string(d.Skip(5).Take(12).TakeWhile(b => b != 0).Select(b => (char)b).ToArray())
                        };
                        return Ack("TK", 's');
                    case 'E':
                        Sensores.Clear();
                        return Ack("TK", 's');
                }
                return null;
            };

            #endregion

            #region IM: tabela de bicos/tanques e medidores

            Comandos["IM"] = q =>
            {
                byte[] d = Dados(q);
                if (d.Length == 0)
                    return null;
                switch (d[0])
                {
                    case 7:
                        // 7 and the 100 table entries.
                        if (d.Length < 101)
                            return Ack("IM", 'p');
                        for (int i = 0; i < 100; i++)
                            BicosTanques[i] = d[1 + i];
                        return Ack("IM", 's');
                    case 8:
                        return Quadro("IM", new[] { (byte)8 }.Concat(BicosTanques.Select(b => (byte)b)).ToArray());
                    case 10:
                        {
                            // 10 and seven 16-bit fields, low byte first.
                            MedidorSimulado m;
                            if (d.Length < 2 || !Medidores.TryGetValue(d[1], out m))
                                return null;
                            var dados = new List<byte> { 10 };
                            foreach (int v in new[] { m.TotalLitros, m.CombustivelLitros, m.CombustivelMm, m.AguaLitros, m.AguaMm, m.EspacoLivre, m.Temperatura })
                            {
                                dados.Add((byte)v);
                                dados.Add((byte)(v >> 8));
                            }
                            return Quadro("IM", dados.ToArray());
                        }
                    case 12:
                        return Quadro("IM", 12, (byte)TesteMedidores);
                }
                return null;
            };

            #endregion

            #region HF, LD, CR: Quadatix Frota

            Comandos["HF"] = q =>
            {
                byte[] d = Dados(q);
                if (d.Length == 0)
                    return null;
                switch (d[0])
                {
                    case 9:
                        if (d.Length < 11)
                            return Ack("HF", 'p');
                        Array.Copy(d, 1, Frota, 0, 10);
                        return Ack("HF", 's');
                    case 10:
                        return Quadro("HF", new[] { (byte)10 }.Concat(Frota).ToArray());
                    case 11:
                        // 11, service type, port (2, big-endian).
                        if (d.Length < 4)
                            return Ack("HF", 'p');
                        FrotaTipoServico = d[1];
                        FrotaPortaServico = (d[2] << 8) + d[3];
                        return Ack("HF", 's');
                }
                return null;
            };

            // The oldest record as the data field; no data when there is none.
            Comandos["LD"] = q => Quadro("LD", RegistrosFrota.Count > 0 ? RegistrosFrota[0] : new byte[0]);

            // Request: file letter, version, ID (4). The oldest record goes when all six match.
            // Reply: "CR", the file letter at [8] and, at [9..12], the 4 ID bytes of the record
            // confirmed (zeros when none was).
            Comandos["CR"] = q =>
            {
                byte[] d = Dados(q);
                byte[] registro = RegistrosFrota.FirstOrDefault();
                if (d.Length < 6)
                    return null;
                byte[] id = new byte[4];
                if (registro != null && registro.Length >= 6 && registro.Take(6).SequenceEqual(d.Take(6)))
                {
                    RegistrosFrota.RemoveAt(0);
                    id = d.Skip(2).Take(4).ToArray();
                }
                return Quadro("CR", new[] { (byte)'C', (byte)'R', d[0] }.Concat(id).ToArray());
            };

            #endregion
        }
    }

    public class TanqueSimulado
    {
        // Mode: '\0' answers the readings, 'V' the probe does not answer, 'T' no table, 'I' inactive.
        public char Modo;
        public long Litros;
        public int CombustivelMm, AguaMm;
        public int Temperatura;   // tenths of a degree
    }

    public class MedidorSimulado
    {
        public int TotalLitros, CombustivelLitros, CombustivelMm, AguaLitros, AguaMm, EspacoLivre;
        public int Temperatura;   // tenths of a degree
    }

    public class DescargaSimulada
    {
        public int Tanque;
        public DateTime Inicio, Fim;
        public long Volume, VolumeInicial, VolumeFinal, VolumeEscoado, DuracaoSegundos;
        public int TemperaturaInicial, TemperaturaFinal;   // tenths of a degree
    }

    public class SensorSimulado
    {
        public int Endereco, Canal, NumeroSerie;
        public string Nome = "";
    }
}
