// Stand-in for Microsoft SQL Server written for this project: the start of the server.
// dotnet run --project stubs/SqlServer -- --port 1433 [--version 15.0.2000.5] [--seed FILE]
using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace SqlServerStandIn
{
    /// <summary>
    /// Uruchomienie serwera zastępczego: ustawienia z wiersza poleceń, nasłuch do zatrzymania
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port = 1433;
            string version = "15.0.2000.5", seed = null;
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                switch (args[i])
                {
                    case "--port": port = int.Parse(args[i + 1]); break;
                    case "--version": version = args[i + 1]; break;
                    case "--seed": seed = args[i + 1]; break;
                    default: Console.Error.WriteLine("unknown setting " + args[i]); return 2;
                }
            }

            using (var catalog = new Catalog(version))
            {
                if (seed != null) catalog.RunScript(seed);
                using (var server = new TdsServer(catalog))
                {
                    int bound = server.Start(port);
                    Console.WriteLine("SQL Server stand-in " + version + " listening on 127.0.0.1:" + bound);
                    var stop = new ManualResetEventSlim();
                    Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
                    using var term = PosixSignalRegistration.Create(PosixSignal.SIGTERM, c => { c.Cancel = true; stop.Set(); });
                    stop.Wait();
                }
            }
            return 0;
        }
    }
}
