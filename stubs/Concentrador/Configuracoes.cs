// Part of the stand-in for the fuel-pump controller (a device these machines lack): the settings
// the library writes (LAN, e-mail, fuel types, totals schedule), the firmware upload, the
// controller's log and the table files, answered as Comunicacao.Configuracao.cs and
// Comunicacao.LegadoTabelasEFrota.cs build and parse them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Quadatix.Stubs
{
    public partial class Controlador
    {
        #region Configurações

        // The settings are kept as the data bytes the library sends and sent back as they are.
        // LAN: IP, mask, gateway, DNS (4 bytes each), port (2 bytes, high first), DHCP (0/1).
        public byte[] ConfiguracaoLan = { 192, 168, 0, 100, 255, 255, 255, 0, 192, 168, 0, 1, 192, 168, 0, 1, 0x0B, 0xB8, 0 };
        // SMTP server: address (50, NUL padded), port (2).
        public byte[] ServidorSMTP = new byte[52];
        // SMTP user: user (50), password (20), authentication (0/1), station id (30).
        public byte[] UsuarioSMTP = new byte[101];
        // E-mail recipients (50 bytes) by type and code, e.g. "P1".
        public readonly Dictionary<string, byte[]> Destinatarios = new Dictionary<string, byte[]>();
        // Fuel types by code: code, group, description (20).
        public readonly Dictionary<int, byte[]> Combustiveis = new Dictionary<int, byte[]>();
        // Totals schedules by code: code, hour and minute in BCD.
        public readonly Dictionary<int, byte[]> HorariosEnvioTotais = new Dictionary<int, byte[]>();

        #endregion

        #region Firmware

        public const int TamanhoMaximoFirmware = 512 * 1024;
        // Size announced by the start, -1 while no upload is open.
        public long TamanhoFirmware = -1;
        // The image received; after a good stop, cut to the announced size.
        public readonly List<byte> Firmware = new List<byte>();
        public int PacotesFirmware;
        // The index of a packet to drop PerdasDoPacote times (answered 'I', PerdaDePacote), -1 none.
        public int PerderPacote = -1;
        public int PerdasDoPacote = 1;
        // A whole image waits to be executed.
        public bool FirmwareGravado;
        public bool FirmwareExecutado;
        int tamanhoUltimoPacoteFirmware;
        int verificacoesDoFirmware;

        #endregion

        #region Log

        // The log the "LG" reading serves, in chunks of at most 200 bytes: one line for each set
        // command acknowledged with success, starting empty.
        public byte[] Log = new byte[0];
        // What each set command did, {0} being its first data byte as a
        // number (the nozzle, where it has one), {1} as a letter.
        static readonly Dictionary<string, string> DescricoesDoLog = new Dictionary<string, string>
        {
            { "NS", "número de série gravado" }, { "ID", "ID do concentrador gravado" }, { "RS", "relógio acertado" },
            { "CL", "configuração de leitores iniciada" }, { "FL", "configuração de leitores encerrada" }, { "WT", "cadastro Wi-TAG {1}" },
            { "CB", "bico {0} configurado" }, { "CK", "bico {0} configurado com leitor" }, { "AC", "configuração dos bicos apagada" },
            { "T0", "modo de preço por cartão gravado" }, { "PS", "preço do bico {0} alterado" }, { "T3", "preço por nível do bico {0} alterado" },
            { "DB", "bico {0} desbloqueado" }, { "BB", "bico {0} bloqueado" }, { "PV", "preset por valor no bico {0}" },
            { "PL", "preset por litros no bico {0}" }, { "LA", "bico {0} liberado" }, { "LI", "bico {0} liberado com ID" },
            { "CA", "abastecimento confirmado e apagado" }, { "CN", "abastecimento confirmado" }, { "AA", "abastecimentos apagados" },
            { "CC", "cartão cadastrado" }, { "C1", "cartão cadastrado com nome" }, { "C2", "cartão cadastrado com nome e nível" },
            { "D1", "cartão apagado" }, { "D2", "cartão apagado" }, { "D3", "cartões apagados" },
            { "IP", "configuração LAN gravada" }, { "SM", "servidor SMTP gravado" }, { "SU", "usuário SMTP gravado" },
            { "DE", "destinatário gravado" }, { "CO", "tipo de combustível gravado" }, { "HT", "horário de envio de totais gravado" },
            { "TK", "tanques e sensores, comando {1}" }, { "IM", "tabela de bicos e tanques gravada" }, { "HF", "Quadatix Frota gravado" }
        };
        // Where the next chunk starts, -1 while no reading is open.
        int posicaoLog = -1;
        // Size of the chunk served and not yet confirmed.
        int trechoLogPendente;

        #endregion

        #region Arquivos de tabela

        public const int TamanhoMaximoArquivoDeTabela = 64 * 1024;
        // The files received whole, by type.
        public readonly Dictionary<char, byte[]> ArquivosDeTabela = new Dictionary<char, byte[]>();
        char tipoArquivoDeTabela;
        byte parametroArquivoDeTabela;
        // Size announced by the start, -1 while no file is open.
        long tamanhoArquivoDeTabela = -1;
        readonly List<byte> arquivoDeTabela = new List<byte>();
        int pacotesArquivoDeTabela;

        #endregion

        partial void RegistrarConfiguracoes()
        {
            Comandos["IP"] = q => Grave(q, "IP", 19, d => d[18] <= 1, d => ConfiguracaoLan = d);
            Comandos["IL"] = q => Quadro("IL", ConfiguracaoLan);

            Comandos["SM"] = q => Grave(q, "SM", 52, d => d[50] != 0 || d[51] != 0, d => ServidorSMTP = d);
            Comandos["SN"] = q => Quadro("SN", ServidorSMTP);

            Comandos["SU"] = q => Grave(q, "SU", 101, d => d[70] <= 1, d => UsuarioSMTP = d);
            Comandos["SV"] = q => Quadro("SV", UsuarioSMTP);

            // 'P' the station's recipients, 'T' the technical staff's.
            Comandos["DE"] = q => Grave(q, "DE", 52, d => d[1] == 'P' || d[1] == 'T', d => Destinatarios["" + (char)d[1] + d[0]] = d.Skip(2).ToArray());
            Comandos["DL"] = q =>
            {
                byte[] d = Dados(q);
                if (d.Length != 2 || (d[1] != 'P' && d[1] != 'T')) return Quadro("DL", (byte)'p');
                byte[] email;
                // A code with no e-mail stored comes back empty.
                if (!Destinatarios.TryGetValue("" + (char)d[1] + d[0], out email)) email = new byte[50];
                return Quadro("DL", new[] { d[0], d[1] }.Concat(email).ToArray());
            };

            Comandos["CO"] = q => Grave(q, "CO", 22, d => d[0] != 0, d => Combustiveis[d[0]] = d);
            Comandos["CQ"] = q => Consulte("CQ", Combustiveis, Dados(q));

            Comandos["HT"] = q => Grave(q, "HT", 3, d => DeBCD(d[1]) <= 23 && DeBCD(d[2]) <= 59, d => HorariosEnvioTotais[d[0]] = d);
            Comandos["HL"] = q => Consulte("HL", HorariosEnvioTotais, Dados(q));

            Comandos["FW"] = q =>
            {
                char? status = ProcesseFirmware(Dados(q));
                return status == null ? null : Quadro("FW", (byte)status);
            };

            Comandos["LG"] = q => ProcesseLog(Dados(q));

            Comandos["EA"] = q => ProcesseArquivoDeTabela(Dados(q));
        }

        /// <summary>
        /// A set: the data must have its fixed length and pass the rule, else 'p'.
        /// </summary>
        byte[] Grave(byte[] quadro, string letras, int tamanho, Func<byte[], bool> valido, Action<byte[]> guardar)
        {
            byte[] d = Dados(quadro);
            if (d.Length != tamanho || !valido(d)) return Ack(letras, 'p');
            guardar(d);
            return Ack(letras, 's');
        }

        /// <summary>
        /// A get by code (the first data byte): the stored record, or a one-byte 'p' for a code
        /// not stored.
        /// </summary>
        byte[] Consulte(string letras, Dictionary<int, byte[]> registros, byte[] d)
        {
            byte[] registro;
            if (d.Length != 1 || !registros.TryGetValue(d[0], out registro)) return Quadro(letras, (byte)'p');
            return Quadro(letras, registro);
        }

        /// <summary>
        /// The status character of EStatusGravacaoFirmware for one "FW" step; null (no answer)
        /// for an unknown step.
        /// </summary>
        char? ProcesseFirmware(byte[] d)
        {
            if (d.Length == 0) return null;
            switch ((char)d[0])
            {
                case 'I':
                    Firmware.Clear();
                    PacotesFirmware = 0;
                    FirmwareGravado = false;
                    TamanhoFirmware = -1;
                    if (d.Length != 5) return null;
                    long tamanho = ((long)d[1] << 24) | ((long)d[2] << 16) | ((long)d[3] << 8) | d[4];
                    if (tamanho > TamanhoMaximoFirmware) return 'T';
                    TamanhoFirmware = tamanho;
                    return 'S';
                case 'P':
                    if (TamanhoFirmware < 0) return 'N';
                    int pacote = d[1];
                    if (pacote == PerderPacote)
                    {
                        if (--PerdasDoPacote == 0) PerderPacote = -1;
                        return 'I';
                    }
                    // Packets come in order, the index counting from 0 and wrapping after 255.
                    if (pacote != PacotesFirmware % 256) return 'I';
                    if (Firmware.Count + d.Length - 2 > TamanhoMaximoFirmware) return 'M';
                    Firmware.AddRange(d.Skip(2));
                    tamanhoUltimoPacoteFirmware = d.Length - 2;
                    PacotesFirmware++;
                    return 'S';
                case 'F':
                    long anunciado = TamanhoFirmware;
                    TamanhoFirmware = -1;
                    if (anunciado < 0 || PacotesFirmware == 0) return 'W';
                    // PellaRia sends whole 200-byte buffers, so a 450-byte file arrives as 600
                    // bytes: the announced size counts as reached when it ends within the last
                    // packet, whose tail is padding and is dropped here.
                    if (Firmware.Count < anunciado || Firmware.Count - tamanhoUltimoPacoteFirmware >= anunciado) return 'D';
                    Firmware.RemoveRange((int)anunciado, Firmware.Count - (int)anunciado);
                    FirmwareGravado = true;
                    verificacoesDoFirmware = 0;
                    return 'S';
                case 'E':
                    if (!FirmwareGravado) return 'W';
                    // The check of the image takes two polls before the new firmware runs.
                    if (verificacoesDoFirmware++ < 2) return 'C';
                    FirmwareGravado = false;
                    FirmwareExecutado = true;
                    return 'S';
                default:
                    return null;
            }
        }

        /// <summary>
        /// "LG": 'I' opens the reading, 'L' serves the chunk at the current position ('L' and the
        /// bytes, 'f' at the end, 'p' with no reading open), 's' confirms it and moves on.
        /// </summary>
        byte[] ProcesseLog(byte[] d)
        {
            if (d.Length != 1) return null;
            switch ((char)d[0])
            {
                case 'I':
                    posicaoLog = 0;
                    trechoLogPendente = 0;
                    return Quadro("LG", (byte)'s');
                case 'L':
                    if (posicaoLog < 0) return Quadro("LG", (byte)'p');
                    if (posicaoLog >= Log.Length)
                    {
                        posicaoLog = -1;
                        return Quadro("LG", (byte)'f');
                    }
                    trechoLogPendente = Math.Min(200, Log.Length - posicaoLog);
                    return Quadro("LG", new[] { (byte)'L' }.Concat(Log.Skip(posicaoLog).Take(trechoLogPendente)).ToArray());
                case 's':
                    // Answered as an acknowledgement under "LG": the letters, then the status at
                    // [8]. A repeated confirmation is answered 's' again without moving.
                    if (posicaoLog < 0) return Quadro("LG", (byte)'L', (byte)'G', (byte)'p');
                    posicaoLog += trechoLogPendente;
                    trechoLogPendente = 0;
                    return Quadro("LG", (byte)'L', (byte)'G', (byte)'s');
                default:
                    return null;
            }
        }

        /// <summary>
        /// "EA": the reply echoes the request's first two data bytes ('I' or 'P' and the type) or
        /// three ('F', type, parameter) and then the status, which the library reads at [8] or
        /// [9]: 'S' success, 'T' too large, 'D' size received differs, 'p' parameter, 'r'
        /// processing.
        /// </summary>
        byte[] ProcesseArquivoDeTabela(byte[] d)
        {
            if (d.Length < 3) return null;
            char tipo = (char)d[1];
            switch ((char)d[0])
            {
                case 'I':
                    if (d.Length != 7) return null;
                    long tamanho = ((long)d[3] << 24) | ((long)d[4] << 16) | ((long)d[5] << 8) | d[6];
                    arquivoDeTabela.Clear();
                    pacotesArquivoDeTabela = 0;
                    tamanhoArquivoDeTabela = -1;
                    if (tamanho > TamanhoMaximoArquivoDeTabela) return Quadro("EA", d[0], d[1], (byte)'T');
                    tipoArquivoDeTabela = tipo;
                    parametroArquivoDeTabela = d[2];
                    tamanhoArquivoDeTabela = tamanho;
                    return Quadro("EA", d[0], d[1], (byte)'S');
                case 'P':
                    char statusPacote;
                    if (tamanhoArquivoDeTabela < 0 || tipo != tipoArquivoDeTabela) statusPacote = 'r';
                    // Packets come in order from 0, wrapping after 255, as the firmware's.
                    else if (d[2] != pacotesArquivoDeTabela % 256) statusPacote = 'p';
                    else if (arquivoDeTabela.Count + d.Length - 3 > tamanhoArquivoDeTabela) statusPacote = 'T';
                    else
                    {
                        arquivoDeTabela.AddRange(d.Skip(3));
                        pacotesArquivoDeTabela++;
                        statusPacote = 'S';
                    }
                    return Quadro("EA", d[0], d[1], (byte)statusPacote);
                case 'F':
                    char statusFim;
                    if (tamanhoArquivoDeTabela < 0 || tipo != tipoArquivoDeTabela) statusFim = 'r';
                    else if (d[2] != parametroArquivoDeTabela) statusFim = 'p';
                    else if (arquivoDeTabela.Count != tamanhoArquivoDeTabela) statusFim = 'D';
                    else
                    {
                        ArquivosDeTabela[tipo] = arquivoDeTabela.ToArray();
                        statusFim = 'S';
                    }
                    tamanhoArquivoDeTabela = -1;
                    return Quadro("EA", d[0], d[1], d[2], (byte)statusFim);
                default:
                    return null;
            }
        }
    }
}
