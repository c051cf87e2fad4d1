// Part of the server replacement (stand-in for the Lorleria backend): `dotnet run --project stubs/Server` listens on
// 127.0.0.1:5080 (or env LORLERIA_PORT) with the data copied to the output folder.
using System;
using System.IO;
using System.Threading;

namespace Lorleria.Server
{
    public static class Program
    {
        public static void Main()
        {
            int port = int.TryParse(Environment.GetEnvironmentVariable("LORLERIA_PORT"), out var p) ? p : 5080;
            var server = new LorleriaServer(Path.Combine(AppContext.BaseDirectory, "data"));
            Console.WriteLine("Lorleria server replacement on " + server.Start(port));
            var stop = new ManualResetEvent(false);
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
            AppDomain.CurrentDomain.ProcessExit += (s, e) => stop.Set();
            stop.WaitOne();
            server.Stop();
        }
    }
}
