// Part of the stand-in for the fuel-pump controller: listens on 127.0.0.1 and hands each whole
// request frame to the Controlador, writing back its reply.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Quadatix.Stubs
{
    public class Servidor : IDisposable
    {
        private readonly TcpListener ouvinte;

        /// <summary>
        /// The state answering the frames; a test may replace it to start afresh.
        /// </summary>
        public Controlador Controlador = new Controlador();

        /// <summary>
        /// Port 0 takes a free port; Porta tells which.
        /// </summary>
        public Servidor(int porta)
        {
            ouvinte = new TcpListener(IPAddress.Loopback, porta);
        }

        public int Porta { get { return ((IPEndPoint)ouvinte.LocalEndpoint).Port; } }

        public void Iniciar()
        {
            ouvinte.Start();
            new Thread(Aceitar) { IsBackground = true }.Start();
        }

        private void Aceitar()
        {
            try
            {
                while (true)
                {
                    TcpClient cliente = ouvinte.AcceptTcpClient();
                    new Thread(() => Atender(cliente)) { IsBackground = true }.Start();
                }
            }
            catch (SocketException)
            {
                // The listener was stopped.
            }
            catch (ObjectDisposedException)
            {
            }
        }

        /// <summary>
        /// Reads frames by their length byte: '<' starts one, [5] gives the data length.
        /// </summary>
        private void Atender(TcpClient cliente)
        {
            using (cliente)
            {
                try
                {
                    NetworkStream fluxo = cliente.GetStream();
                    List<byte> quadro = new List<byte>();
                    int lido;
                    while ((lido = fluxo.ReadByte()) >= 0)
                    {
                        if (quadro.Count == 0 && lido != '<') continue;
                        quadro.Add((byte)lido);
                        if (quadro.Count >= 6 && quadro.Count == 8 + quadro[5])
                        {
                            byte[] resposta = Controlador.Responder(quadro.ToArray());
                            if (resposta != null) fluxo.Write(resposta, 0, resposta.Length);
                            quadro.Clear();
                        }
                    }
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine("Concentrador: " + ex.Message);
                }
            }
        }

        public void Dispose()
        {
            ouvinte.Stop();
        }
    }
}
