// Stand-in for the game's server: console entry point that runs Server until it is stopped (Ctrl+C) or reads "quit".
using System;
using System.IO;
using System.Threading;

namespace GameServer
{
    public static class Program
    {
        private const string DefaultUrl = "http://127.0.0.1:5080/";

        public static void Main(string[] args)
        {
            string url = args.Length > 0 ? args[0] : DefaultUrl;
            if (!url.EndsWith("/", StringComparison.Ordinal))
            {
                Console.Error.WriteLine("The URL must end with '/': " + url);
                Environment.ExitCode = 1;
                return;
            }

            string accountsPath = Path.Combine(AppContext.BaseDirectory, "accounts.json");
            using (Server server = new Server(url, accountsPath))
            {
                server.Start();
                Console.WriteLine("Game server stand-in listening on " + url);

                string line;
                while ((line = Console.In.ReadLine()) != null && line.Trim() != "quit")
                {
                }
                if (line == null)
                {
                    // No more input (e.g. started in the background): run until stopped.
                    Thread.Sleep(Timeout.Infinite);
                }
            }
        }
    }
}
