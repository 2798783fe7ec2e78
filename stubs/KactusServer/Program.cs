// Stand-in for the Kactus application server: hosts the contract IGalvetixService on
// net.tcp://localhost:{puerto}/KNmGalvetix, over an SQLite database in memory.
using System;

using System.ServiceModel;

namespace KactusServer
{
    class Program
    {
        static void Main(string[] args)
        {
            int puerto = args.Length > 0 ? int.Parse(args[0]) : 8523;
            ServiceHost host = ServidorKactus.Abrir(puerto);
            Console.WriteLine("Servidor Kactus escuchando en net.tcp://localhost:" + puerto + "/KNmGalvetix (Enter para terminar)");
            Console.ReadLine();
            host.Close();
        }
    }
}
