// Stand-in for Microsoft SQL Server with the update database: starts the TDS server on loopback.
// Usage: UpdateDbServer.exe <folder> [port]   (settings beside the folder in <folder>.ini; port 14330 by default)
using System;
using System.Threading;

namespace UpdateDbServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: UpdateDbServer.exe <folder> [port]");
                return 2;
            }
            var server = new TdsServer(new UpdateDatabase(args[0]), args.Length > 1 ? int.Parse(args[1]) : 14330);
            server.Start();
            Console.WriteLine("update database stand-in: 127.0.0.1," + server.Port + " serving " + args[0]);
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
