/*
 * Stands in for the game's server: the program's entry. Runs GameServer on 127.0.0.1 until it gets
 * SIGTERM or Ctrl+C. Port: first argument, else env GAMESERVER_PORT, else 5080.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace LORBEVIA.Server
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var server = new GameServer();
            server.Start(GameServer.PortFromSettings(args));
            Console.WriteLine("GameServer listening on " + server.Url);

            var stopped = new ManualResetEvent(false);
            Console.CancelKeyPress += (sender, e) =>
            {
                e.Cancel = true;
                stopped.Set();
            };
            using (PosixSignalRegistration.Create(PosixSignal.SIGTERM, context =>
            {
                context.Cancel = true;
                stopped.Set();
            }))
            {
                stopped.WaitOne();
            }
            server.Stop();
            return 0;
        }
    }
}
