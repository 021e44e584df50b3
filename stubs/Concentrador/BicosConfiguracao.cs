// Part of the stand-in for the fuel-pump controller (a device these machines lack): nozzle configuration and status.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Quadatix.Stubs
{
    public partial class Controlador
    {
        /// <summary>
        /// Card type reported for a card at any nozzle's reader ('f' employee).
        /// </summary>
        public char TipoCartaoNoLeitor = 'f';

        /// <summary>
        /// Template field length in the configuration frames, as the library sends it.
        /// </summary>
        const int TamanhoTemplateBico = 20;

        partial void RegistrarBicos()
        {
            Comandos["CB"] = q => ConfigurarBico("CB", Dados(q), false);
            Comandos["CK"] = q => ConfigurarBico("CK", Dados(q), true);
            Comandos["LB"] = q => ConfiguracaoDoBico("LB", Dados(q)[0], false);
            Comandos["LK"] = q => ConfiguracaoDoBico("LK", Dados(q)[0], true);
            Comandos["AC"] = q => { Bicos.Clear(); return Ack("AC", 's'); };
            Comandos["SB"] = q => StatusDoBico(Dados(q)[0]);
            // One status letter per nozzle, nozzles 1 to 100.
            Comandos["SS"] = q => Quadro("SS", Enumerable.Range(1, 100).Select(n => (byte)LetraDoStatusDoBico(n)).ToArray());
        }

        /// <summary>
        /// CB/CK: number, slot, channel, model, mode, price decimals, logical address, physical
        /// and logical positions, 20 template bytes, and with a reader its CPU id and port.
        /// Creates the nozzle or overwrites its configuration, keeping its prices and state.
        /// </summary>
        byte[] ConfigurarBico(string letras, byte[] d, bool comLeitor)
        {
            if (d.Length != 9 + TamanhoTemplateBico + (comLeitor ? 2 : 0) || d[0] < 1 || d[0] > 99 || d[1] > 3 || d[2] > 3)
                return Ack(letras, 'p');

            BicoSimulado b;
            if (!Bicos.TryGetValue(d[0], out b))
                Bicos[d[0]] = b = new BicoSimulado { Numero = d[0] };

            b.Slot = d[1];
            b.Canal = d[2];
            b.Modelo = d[3];
            b.Modo = d[4];
            b.VirgulaPU = d[5];
            b.EnderecoLogico = d[6];
            b.PosicaoFisica = d[7];
            b.PosicaoLogica = d[8];
            b.Template = new string(d.Skip(9).Take(TamanhoTemplateBico).Select(c => (char)c).ToArray()).TrimEnd('\0');
            b.ComLeitor = comLeitor;
            b.IDCPU = comLeitor ? d[9 + TamanhoTemplateBico] : 0;
            b.PortaCPU = comLeitor ? d[10 + TamanhoTemplateBico] : 0;
            return Ack(letras, 's');
        }

        /// <summary>
        /// LB/LK: the configuration in the layout of CB/CK, or the one byte 'p' for a nozzle
        /// without configuration.
        /// </summary>
        byte[] ConfiguracaoDoBico(string letras, int numero, bool comLeitor)
        {
            BicoSimulado b;
            if (!Bicos.TryGetValue(numero, out b))
                return Quadro(letras, (byte)'p');

            var dados = new List<byte> { (byte)b.Numero, (byte)b.Slot, (byte)b.Canal, b.Modelo, b.Modo, (byte)b.VirgulaPU,
                                         (byte)b.EnderecoLogico, (byte)b.PosicaoFisica, (byte)b.PosicaoLogica };
            dados.AddRange(b.Template.PadRight(TamanhoTemplateBico, '\0').Take(TamanhoTemplateBico).Select(c => (byte)c));
            if (comLeitor)
                dados.AddRange(new[] { (byte)b.IDCPU, (byte)b.PortaCPU });
            return Quadro(letras, dados.ToArray());
        }

        /// <summary>
        /// SB: 'p' or 'f' alone for a nozzle that does not exist or has no configuration; else
        /// number, status, reader status ('2' ok, '0' none), value (2 decimals), litres (3
        /// decimals) and unit price at the current level, each as 4 BCD bytes, price decimals,
        /// card code (4 bytes, zero when none) and card type.
        /// </summary>
        byte[] StatusDoBico(int numero)
        {
            char letra = LetraDoStatusDoBico(numero);
            if (letra == 'p' || letra == 'f')
                return Quadro("SB", (byte)letra);

            BicoSimulado b = Bicos[numero];
            long preco;
            b.Precos.TryGetValue(b.Nivel, out preco);
            string cartao = b.Cartao.PadLeft(8, '0');

            var dados = new List<byte> { (byte)numero, (byte)b.Status, (byte)(b.ComLeitor ? '2' : '0') };
            dados.AddRange(DigitosBCD((long)Math.Round(b.ValorNaBomba * 100), 4));
            dados.AddRange(DigitosBCD((long)Math.Round(b.LitrosNaBomba * 1000), 4));
            dados.AddRange(DigitosBCD(preco, 4));
            dados.Add((byte)b.VirgulaPU);
            dados.AddRange(BytesDoCodigo(cartao));
            dados.Add((byte)(b.Cartao.Length > 0 ? TipoCartaoNoLeitor : 0));
            return Quadro("SB", dados.ToArray());
        }

        /// <summary>
        /// 'p' outside 1..99, 'f' for a nozzle without configuration, else its status.
        /// </summary>
        char LetraDoStatusDoBico(int numero)
        {
            if (numero < 1 || numero > 99) return 'p';
            BicoSimulado b;
            return Bicos.TryGetValue(numero, out b) ? b.Status : 'f';
        }
    }
}
