// Part of the stand-in for the fuel-pump controller: `mono Concentrador.exe PORT` answers the
// library on 127.0.0.1:PORT until it is stopped.
using System;
using System.Threading;

namespace Quadatix.Stubs
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int porta = args.Length > 0 ? int.Parse(args[0]) : 2001;
            Servidor servidor = new Servidor(porta);
            servidor.Iniciar();
            Console.WriteLine("Concentrador simulado em 127.0.0.1:{0}", servidor.Porta);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
