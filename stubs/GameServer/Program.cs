/*
 * Starts the stand-in game server on 127.0.0.1 and runs until Ctrl+C (SIGINT) or SIGTERM.
 * Port: the first argument, else DW_SERVER_PORT, else 10000. Data folder: DW_SERVER_DATA, else ./server-data.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace GameServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            string portText = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("DW_SERVER_PORT");
            int port = string.IsNullOrEmpty(portText) ? 10000 : int.Parse(portText);
            string dataDir = Environment.GetEnvironmentVariable("DW_SERVER_DATA");
            if (string.IsNullOrEmpty(dataDir)) dataDir = "./server-data";

            Server server = new Server();
            server.Start(port, dataDir);
            Console.WriteLine("[Server] listening on http://127.0.0.1:" + port + "/ (data in " + dataDir + ")");

            ManualResetEventSlim stop = new ManualResetEventSlim();
            using PosixSignalRegistration onInt = PosixSignalRegistration.Create(PosixSignal.SIGINT, c => { c.Cancel = true; stop.Set(); });
            using PosixSignalRegistration onTerm = PosixSignalRegistration.Create(PosixSignal.SIGTERM, c => { c.Cancel = true; stop.Set(); });
            stop.Wait();
            server.Stop();
        }
    }
}
