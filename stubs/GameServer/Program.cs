// Stands in for the game's server: the command line that starts it, logs each request and stops it.
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;

namespace GameServer
{
    public static class Program
    {
        private const string Usage = "usage: GameServer [--port N] [--ntp-port M] [--secret S] [--codes FILE] [--token-ttl SECONDS]";

        /// <summary>
        /// Runs until SIGINT/SIGTERM, a "quit" line, or the end of standard input (an input that is
        /// /dev/null, as for a job started with &amp;, is not read).
        /// </summary>
        public static int Main(string[] args)
        {
            int port = 18090;
            int ntpPort = -1;
            string secret = null;
            string codes = null;
            long ttl = -1;
            try
            {
                for (int i = 0; i < args.Length; i++)
                {
                    string value = i + 1 < args.Length ? args[i + 1] : null;
                    switch (args[i])
                    {
                        case "--port": port = int.Parse(value); i++; break;
                        case "--ntp-port": ntpPort = int.Parse(value); i++; break;
                        case "--secret": secret = value ?? ""; i++; break;
                        case "--codes": codes = value; i++; break;
                        case "--token-ttl": ttl = long.Parse(value); i++; break;
                        default: throw new FormatException("unknown option " + args[i]);
                    }
                }
            }
            catch (Exception e) when (e is FormatException || e is ArgumentNullException || e is OverflowException)
            {
                Console.Error.WriteLine(e.Message);
                Console.Error.WriteLine(Usage);
                return 2;
            }
            if (codes != null && !File.Exists(codes))
            {
                Console.Error.WriteLine("codes file not found: " + codes);
                return 2;
            }

            using (Server server = Server.Start(port, ntpPort, secret, codes))
            {
                if (ttl >= 0)
                {
                    server.TokenLifetimeSeconds = ttl;
                }
                server.RequestLogged = Console.WriteLine;
                Console.WriteLine("GameServer listening on " + server.Url + "/"
                    + (server.NtpPort >= 0 ? ", NTP on udp 127.0.0.1:" + server.NtpPort : "")
                    + " (codes: " + server.CodesSource + ")");

                var stop = new ManualResetEvent(false);
                using (PosixSignalRegistration.Create(PosixSignal.SIGINT, c => { c.Cancel = true; stop.Set(); }))
                using (PosixSignalRegistration.Create(PosixSignal.SIGTERM, c => { c.Cancel = true; stop.Set(); }))
                {
                    if (!InputIsNull())
                    {
                        new Thread(() =>
                        {
                            string line;
                            while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
                            {
                            }
                            stop.Set();
                        }) { IsBackground = true }.Start();
                    }
                    stop.WaitOne();
                }
            }
            Console.WriteLine("GameServer stopped");
            return 0;
        }

        private static bool InputIsNull()
        {
            try
            {
                return new FileInfo("/proc/self/fd/0").LinkTarget == "/dev/null";
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
