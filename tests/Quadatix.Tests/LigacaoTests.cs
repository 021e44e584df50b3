/*
 * Covers how Comunicacao finds and uses its link. SetConfiguracoesNoRegistro writes the settings,
 * and each new Comunicacao reads them. Other tests open TCP, serial and USB links through
 * PellaRia's Exemplo and check the TestarComunicacao statuses for a refused port, a bad check byte
 * and no reply. The last test covers the port and stop/start controls. The serial test bridges a
 * pseudo-terminal to the fixture's TCP port with socat, and the USB test picks the device through
 * an environment variable. Each test undoes these outside changes in a finally block.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using LibUsbDotNet.LibUsb;
using Quadatix.Classes;
using Quadatix.Enumeracoes;
using Xunit;

namespace Quadatix.Tests
{
    /// <summary>
    /// The link settings, the three links to the stand-in and the communication test.
    /// </summary>
    [Collection("Concentrador")]
    public class LigacaoTests
    {
        private readonly ConcentradorFixture f;

        public LigacaoTests(ConcentradorFixture f)
        {
            this.f = f;
            // Restores the fixture's TCP settings, which several tests below overwrite.
            f.Reiniciar();
        }

        [Fact]
        public void SetConfiguracoesNoRegistro_LidasPorNovaComunicacao()
        {
            // Settings are read only by a new Comunicacao, which is why a second instance is
            // created below.
            new Comunicacao().SetConfiguracoesNoRegistro(ETipoComunicacao.USB_Serial, "/dev/ttyUSB7", "5893", "49745");

            Comunicacao comunicacao = new Comunicacao();
            Assert.Equal("USB_Serial", comunicacao.Parametros[(int)EParametrosComunicacao.Tipo]);
            Assert.Equal("/dev/ttyUSB7", comunicacao.Parametros[(int)EParametrosComunicacao.PortaCOM]);
            Assert.Equal("49745", comunicacao.Parametros[(int)EParametrosComunicacao.VID]);
            // A shorter array leaves the other slots empty.
            Assert.Equal(string.Empty, comunicacao.Parametros[(int)EParametrosComunicacao.EnderecoIP]);
            Assert.True(comunicacao.USBSerial);

            f.ApontarTCP();
            comunicacao = new Comunicacao();
            // The port from the settings is parsed to an int and must match the fixture's server.
            Assert.Equal(f.Porta, comunicacao.PortaTCPConecta);
            Assert.Equal("255.0.0.0", comunicacao.Parametros[(int)EParametrosComunicacao.MascaraSubRede]);
        }

        [Fact]
        public void ConectarTCP_TestarComunicacao()
        {
            PellaRia.Exemplo exemplo = new PellaRia.Exemplo();
            // Uses the same call as PellaRia's Conectar in TCP/IP mode.
            exemplo.SetComunicacaoTCP("127.0.0.1", f.Porta.ToString(), "255.255.255.0", "127.0.0.1", "127.0.0.1", false);

            Assert.Equal(EStatusDaComunicacaoConcentrador.OK, exemplo.TestarComunicacaoTest());
        }

        [Fact]
        public void ConectarSerial_TestarComunicacao()
        {
            // Putting the fixture's port in the path keeps the link name unique to this run.
            string pty = "/tmp/ttyQuadatix-" + f.Porta;
            using (Process socat = Process.Start(new ProcessStartInfo("socat", string.Format("pty,link={0},raw,echo=0 tcp:127.0.0.1:{1}", pty, f.Porta)) { UseShellExecute = false }))
            {
                try
                {
                    // Waits up to 5 seconds (50 tries of 100 ms) for socat to create the link
                    // before opening it.
                    for (int i = 0; i < 50 && !File.Exists(pty); i++) Thread.Sleep(100);

                    PellaRia.Exemplo exemplo = new PellaRia.Exemplo();
                    exemplo.SetComunicacaoSerial(pty);
                    Assert.Equal(EStatusDaComunicacaoConcentrador.OK, exemplo.TestarComunicacaoTest());
                }
                finally
                {
                    // socat is killed in finally so it does not outlive a failed assertion.
                    socat.Kill();
                }
            }
        }

        [Fact]
        public void ConectarUSB_TestarComunicacao_SoComDispositivo()
        {
            PellaRia.Exemplo exemplo = new PellaRia.Exemplo();
            exemplo.SetComunicacaoUSB();
            try
            {
                Environment.SetEnvironmentVariable(UsbContext.VariavelDoEndereco, null);
                // Without the address variable no device is found, so the port fails.
                Assert.Equal(EStatusDaComunicacaoConcentrador.FalhaNaPorta, exemplo.TestarComunicacaoTest());

                Environment.SetEnvironmentVariable(UsbContext.VariavelDoEndereco, "127.0.0.1:" + f.Porta);
                Assert.Equal(EStatusDaComunicacaoConcentrador.OK, exemplo.TestarComunicacaoTest());
            }
            finally
            {
                // The variable is cleared so later tests don't find a device.
                Environment.SetEnvironmentVariable(UsbContext.VariavelDoEndereco, null);
            }
        }

        [Fact]
        public void TestarComunicacao_PortaRecusadaSemRespostaEChequeErrado()
        {
            // A port nobody listens on.
            TcpListener livre = new TcpListener(IPAddress.Loopback, 0);
            livre.Start();
            // The listener is stopped right after the system assigns a free port, which leaves a
            // port nobody is listening on.
            int portaFechada = ((IPEndPoint)livre.LocalEndpoint).Port;
            livre.Stop();
            new Comunicacao().SetConfiguracoesNoRegistro(ETipoComunicacao.TCPIP, "", "", "", "127.0.0.1", portaFechada.ToString());
            Comunicacao recusada = new Comunicacao();
            Assert.Equal(EStatusDaComunicacaoConcentrador.FalhaNaPorta, recusada.TestarComunicacao());
            Assert.Equal(EStatusDaComunicacaoConcentrador.FalhaNaPorta, recusada.StatusConnection());
            // A raw frame is sent on the refused connection. The failure surfaces as an exception
            // whose message contains "Erro:", and the error flag is set.
            recusada.ByteArray = new byte[] { (byte)'<', (byte)'C', 1, (byte)'T', (byte)'E', 0, 0, (byte)'>' };
            Exception erro = Assert.Throws<Exception>(() => recusada.ComunicacaoConcentrador("TE"));
            Assert.Contains("Erro:", erro.Message);
            Assert.True(recusada.ErroDeComunicacao);

            f.ApontarTCP();
            Comunicacao comunicacao = f.NovaComunicacao();
            Assert.Equal(EStatusDaComunicacaoConcentrador.OK, comunicacao.StatusConnection());

            f.Controlador.Comandos["TE"] = q =>
            {
                byte[] resposta = f.Controlador.Quadro("TE");
                // Flipping bits in the second-to-last byte, the frame's check byte, gives a reply
                // that arrives but fails its check.
                resposta[resposta.Length - 2] ^= 0x55;
                return resposta;
            };
            Assert.Equal(EStatusDaComunicacaoConcentrador.FalhaNaComunicacao, comunicacao.TestarComunicacao());

            f.Controlador.Comandos.Remove("TE");
            // With no handler the controller does not answer at all, which is a separate status
            // from a bad check.
            Assert.Equal(EStatusDaComunicacaoConcentrador.ConcentradorNaoResponde, comunicacao.TestarComunicacao());
        }

        [Fact]
        public void PortaAbertaEntreComandos_StopCommResetEDispose()
        {
            Comunicacao comunicacao = f.NovaComunicacao();
            comunicacao.ByteArray = new byte[] { (byte)'<', (byte)'C', 1, (byte)'T', (byte)'E', 0, 0, (byte)'>' };
            // Index 6 is the check byte of the 8-byte frame, filled from the simulated
            // controller's Check.
            comunicacao.ByteArray[6] = Quadatix.Stubs.Controlador.Check(comunicacao.ByteArray);

            // With the port opened beforehand, two calls in a row succeed over it.
            comunicacao.AbrirComunicacaoPorta();
            Assert.True(comunicacao.ComunicacaoConcentrador("TE", 1, false, false));
            Assert.True(comunicacao.ComunicacaoConcentrador("TE", 1, false, false));
            // The reply echoes the command code at offset 3, the same position as in the request
            // frame.
            Assert.Equal("TE", comunicacao.RetornoComunicacao.Substring(3, 2));
            comunicacao.FecharComunicacaoPorta();
            // After the port is closed, this call is expected to throw.
            Assert.Throws<Exception>(() => comunicacao.ComunicacaoConcentrador("TE", 1, false, true));

            // StopComm ends the wait at once and sends nothing; StartComm lets the next call through.
            comunicacao.StopComm();
            Assert.False(comunicacao.ComunicacaoConcentrador("TE"));
            Assert.Equal(EStatusComando.ErroNoProcessamento, comunicacao.SetIDConcentrador(55));
            comunicacao.StartComm();
            // The ID still reads 1, which shows that the 55 sent while stopped never reached the
            // controller.
            Assert.Equal(1, comunicacao.GetVersaoConcentrador().ID);

            comunicacao.AbrirComunicacaoPorta();
            comunicacao.ResetDevice();
            // A new test still succeeds after ResetDevice, and again after DisposeDevice.
            Assert.Equal(EStatusDaComunicacaoConcentrador.OK, comunicacao.TestarComunicacao());
            comunicacao.DisposeDevice();
            Assert.Equal(EStatusDaComunicacaoConcentrador.OK, comunicacao.TestarComunicacao());
        }
    }
}
