// Stands in for the game's web server: console start of StandInServer, e.g. `--port 5080`.
using System;
using System.Threading;

namespace GameServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port = 5080;
            for (int i = 0; i < args.Length - 1; i++)
                if (args[i] == "--port") port = int.Parse(args[i + 1]);
            StandInServer server = new StandInServer(port);
            server.Log = Console.WriteLine;
            server.Start();
            Console.WriteLine(server.Url);
            ManualResetEvent done = new ManualResetEvent(false);
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; done.Set(); };
            new Thread(() => { while (Console.In.ReadLine() != null) { } done.Set(); }) { IsBackground = true }.Start();
            done.WaitOne();
            server.Stop();
            return 0;
        }
    }
}
