// Part of the stand-in for the fuel-pump controller (a device these machines lack): identity, clock,
// card-reader configuration mode, Wi-TAG registration, reader versions and the fast status.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Quadatix.Stubs
{
    public partial class Controlador
    {
        #region Estado

        public string NumeroSerie = "QX00000001";          // at most ten characters
        public int IDConcentrador = 1;
        public byte[] VersaoHardware = { 2, 1, 0 };
        public byte[] FirmwareBIOS = { 1, 0, 3 };
        public byte[] FirmwareAplicativo = { 3, 2, 7 };
        public byte[] Protocolo = { 1, 4, 0 };

        // Reported by VL for each slot/canal that has a nozzle with a reader.
        public byte[] VersaoLeitor = { 1, 4, 0 };
        public byte[] TipoLeitor = { 2, 0, 1 };

        public bool ConfigurandoLeitor;                     // between CL and FL
        public int SlotLeitor, CanalLeitor;

        public bool CadastrandoWiTag;                       // between WT 'I' and WT 'F'
        public int TagsWiTag;                               // registered tags, cleared by WT 'L'

        #endregion

        partial void RegistrarConcentrador()
        {
            // NS: serial number as text, 1 to 10 printable characters.
            Comandos["NS"] = q =>
            {
                byte[] d = Dados(q);
                if (d.Length < 1 || d.Length > 10 || d.Any(b => b < 32 || b > 126)) return Ack("NS", 'p');
                NumeroSerie = new string(d.Select(b => (char)b).ToArray());
                return Ack("NS", 's');
            };

            // ID: one byte.
            Comandos["ID"] = q =>
            {
                byte[] d = Dados(q);
                if (d.Length != 1) return Ack("ID", 'p');
                IDConcentrador = d[0];
                return Ack("ID", 's');
            };

            // VC: serial number (10, NUL padded), hardware, BIOS, application, protocol (3 each), ID.
            Comandos["VC"] = q =>
            {
                var r = new List<byte>();
                r.AddRange(NumeroSerie.PadRight(10, '\0').Take(10).Select(c => (byte)c));
                r.AddRange(VersaoHardware);
                r.AddRange(FirmwareBIOS);
                r.AddRange(FirmwareAplicativo);
                r.AddRange(Protocolo);
                r.Add((byte)IDConcentrador);
                return Quadro("VC", r.ToArray());
            };

            // RS: "yyMMddHHmmss" text; the clock keeps the difference to the machine's clock.
            Comandos["RS"] = q =>
            {
                DateTime? data = LeiaDataEHora(Dados(q));
                if (data == null) return Ack("RS", 'p');
                DiferencaRelogio = data.Value - DateTime.Now;
                return Ack("RS", 's');
            };

            // RL: six BCD bytes yy MM dd HH mm ss.
            Comandos["RL"] = q => Quadro("RL", DataEmBCD(Agora));

            // CL: slot, canal (0 to 3 each) enter the reader configuration mode.
            Comandos["CL"] = q =>
            {
                byte[] d = Dados(q);
                if (d.Length != 2 || d[0] > 3 || d[1] > 3) return Ack("CL", 'p');
                ConfigurandoLeitor = true;
                SlotLeitor = d[0];
                CanalLeitor = d[1];
                return Ack("CL", 's');
            };

            // FL: leaves the mode; a processing error when it was not started.
            Comandos["FL"] = q =>
            {
                if (!ConfigurandoLeitor) return Ack("FL", 'r');
                ConfigurandoLeitor = false;
                return Ack("FL", 's');
            };

            // WT: 'I' starts the registration, 'F' stops it (a processing error when not started),
            // 'L' clears the registered tags.
            Comandos["WT"] = q =>
            {
                byte[] d = Dados(q);
                if (d.Length != 1) return Ack("WT", 'p');
                switch ((char)d[0])
                {
                    case 'I':
                        CadastrandoWiTag = true;
                        return Ack("WT", 's');
                    case 'F':
                        if (!CadastrandoWiTag) return Ack("WT", 'r');
                        CadastrandoWiTag = false;
                        return Ack("WT", 's');
                    case 'L':
                        TagsWiTag = 0;
                        return Ack("WT", 's');
                    default:
                        return Ack("WT", 'p');
                }
            };

            // VL: 16 boards (slot * 4 + canal + 1) of reader version and equipment type, 3 bytes
            // each; zeros where no nozzle with a reader is configured.
            Comandos["VL"] = q =>
            {
                var r = new List<byte>();
                for (int placa = 0; placa < 16; placa++)
                {
                    bool comLeitor = Bicos.Values.Any(b => b.ComLeitor && b.Slot == placa / 4 && b.Canal == placa % 4);
                    r.AddRange(comLeitor ? VersaoLeitor : new byte[3]);
                    r.AddRange(comLeitor ? TipoLeitor : new byte[3]);
                }
                return Quadro("VL", r.ToArray());
            };

            // SG: clock (six BCD bytes), number of reading boards (slots in use), number of
            // nozzles, 100 'S'/'N' characters (nozzle 1 first: configured or not) and 100 counts
            // of fuelings waiting per nozzle, neither confirmed nor erased.
            Comandos["SG"] = q =>
            {
                var r = new List<byte>(DataEmBCD(Agora));
                r.Add((byte)Bicos.Values.Select(b => b.Slot).Distinct().Count());
                r.Add((byte)Math.Min(Bicos.Count, 255));
                for (int bico = 1; bico <= 100; bico++)
                    r.Add((byte)(Bicos.ContainsKey(bico) ? 'S' : 'N'));
                for (int bico = 1; bico <= 100; bico++)
                    r.Add((byte)Math.Min(Abastecimentos.Count(a => a.Bico == bico && a.Status == '?'), 255));
                return Quadro("SG", r.ToArray());
            };
        }

        /// <summary>
        /// Twelve digits yyMMddHHmmss (year from 2000); null when not a valid date.
        /// </summary>
        static DateTime? LeiaDataEHora(byte[] d)
        {
            if (d.Length != 12 || d.Any(b => b < '0' || b > '9')) return null;
            int[] v = new int[6];
            for (int i = 0; i < 6; i++) v[i] = (d[2 * i] - '0') * 10 + (d[2 * i + 1] - '0');
            if (v[1] < 1 || v[1] > 12 || v[2] < 1 || v[2] > DateTime.DaysInMonth(2000 + v[0], v[1])
                || v[3] > 23 || v[4] > 59 || v[5] > 59) return null;
            return new DateTime(2000 + v[0], v[1], v[2], v[3], v[4], v[5]);
        }

        static byte[] DataEmBCD(DateTime t)
        {
            return new[] { ParaBCD(t.Year % 100), ParaBCD(t.Month), ParaBCD(t.Day), ParaBCD(t.Hour), ParaBCD(t.Minute), ParaBCD(t.Second) };
        }
    }
}
