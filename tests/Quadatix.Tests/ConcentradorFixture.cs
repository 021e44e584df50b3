using System;
using System.Globalization;
using System.Threading;
using Quadatix.Classes;
using Quadatix.Enumeracoes;
using Quadatix.Stubs;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Quadatix.Tests
{
    /// <summary>
    /// Starts the stand-in controller in-process on a free port and points the link settings in
    /// the registry at it over TCP, as PellaRia's "Conectar" in TCP/IP does.
    /// </summary>
    public class ConcentradorFixture : IDisposable
    {
        private readonly Servidor servidor;

        public ConcentradorFixture()
        {
            // The library is written for the Brazilian culture (decimal comma).
            CultureInfo.DefaultThreadCurrentCulture = new CultureInfo("pt-BR");
            Thread.CurrentThread.CurrentCulture = CultureInfo.DefaultThreadCurrentCulture;

            servidor = new Servidor(0);
            servidor.Iniciar();
            ApontarTCP();
            // The first exchange of a run carries the start-up cost; it is paid here, not inside
            // a test's one-second wait.
            NovaComunicacao().TestarComunicacao();
        }

        public Controlador Controlador { get { return servidor.Controlador; } }

        public int Porta { get { return servidor.Porta; } }

        /// <summary>
        /// Writes the TCP settings (IP, port, mask, DNS, gateway, DHCP) for the stand-in.
        /// </summary>
        public void ApontarTCP()
        {
            new Comunicacao().SetConfiguracoesNoRegistro(ETipoComunicacao.TCPIP, "", "", "", "127.0.0.1", Porta.ToString(), "255.0.0.0", "127.0.0.1", "127.0.0.1", "0");
        }

        public Comunicacao NovaComunicacao()
        {
            return new Comunicacao();
        }

        /// <summary>
        /// A fresh stand-in state and the TCP settings again.
        /// </summary>
        public void Reiniciar()
        {
            Thread.CurrentThread.CurrentCulture = CultureInfo.DefaultThreadCurrentCulture;
            servidor.Controlador = new Controlador();
            ApontarTCP();
        }

        public void Dispose()
        {
            servidor.Dispose();
        }
    }

    [CollectionDefinition("Concentrador")]
    public class ConcentradorCollection : ICollectionFixture<ConcentradorFixture>
    {
    }
}
