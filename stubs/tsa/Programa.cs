// Stand-in para um servidor de carimbo temporal RFC 3161 (apenas para testes/desenvolvimento).
using System;
using System.Threading;

namespace Tsa
{
    public static class Programa
    {
        // Uso: mono tsa.exe http://127.0.0.1:PORTA/   (serve até ser terminado)
        public static int Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.Error.WriteLine("uso: tsa.exe http://127.0.0.1:PORTA/");
                return 2;
            }
            ServidorTsa.Inicia(args[0]);
            Console.WriteLine("TSA a escutar em " + args[0]);
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
