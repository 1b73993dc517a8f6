// Stand-in for the unserved desktop program (see DesktopServer.cs): the command line.
//   DesktopSync --user <guid> [--data <file.json>]
// Prints one "listening" line when ready, one line per request, and runs until Ctrl+C / SIGTERM.
using System;

namespace DesktopSync
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            Guid user = Guid.Empty;
            string dataFile = null;

            for (int i = 0; i < args.Length; i++)
            {
                var arg = args[i];
                var value = i + 1 < args.Length ? args[i + 1] : null;
                var ok = value != null;
                switch (arg)
                {
                    case "--user":
                        ok = ok && Guid.TryParse(value, out user);
                        i++;
                        break;
                    case "--data":
                        dataFile = value;
                        i++;
                        break;
                    default:
                        ok = false;
                        break;
                }

                if (!ok)
                {
                    return Usage("bad argument " + arg);
                }
            }

            if (user == Guid.Empty)
            {
                return Usage("--user <guid> is required");
            }

            var data = dataFile != null ? DesktopServer.LoadData(dataFile) : null;
            using (var server = DesktopServer.Start(user, data, Console.Out))
            {
                Console.WriteLine("DesktopSync: user " + user + ", udp " + DesktopServer.UdpPort
                    + ", listening on http://0.0.0.0:" + DesktopServer.HttpPort + DesktopServer.ServicePath);
                server.WaitForShutdown();
            }

            return 0;
        }

        static int Usage(string error)
        {
            Console.Error.WriteLine("DesktopSync: " + error);
            Console.Error.WriteLine("usage: DesktopSync --user <guid> [--data <file.json>]");
            return 2;
        }
    }
}
