// Stand-in for the unserved desktop program (see DesktopServer.cs): the command line.
//   DesktopSync --user <guid> [--data <file.json>] [--bind <ip>] [--udp-port 8766] [--http-port 8767]
// Prints one "listening" line when ready, one line per request, and runs until Ctrl+C / SIGTERM.
using System;
using System.Net;

namespace DesktopSync
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            Guid user = Guid.Empty;
            string dataFile = null;
            var bind = IPAddress.Any;
            int udpPort = 8766, httpPort = 8767;

            for (int i = 0; i < args.Length; i++)
            {
                var arg = args[i];
                var value = i + 1 < args.Length ? args[i + 1] : null;
                var ok = value != null;
                switch (arg)
                {
                    case "--user": ok = ok && Guid.TryParse(value, out user); i++; break;
                    case "--data": dataFile = value; i++; break;
                    case "--bind": ok = ok && IPAddress.TryParse(value, out bind); i++; break;
                    case "--udp-port": ok = ok && int.TryParse(value, out udpPort); i++; break;
                    case "--http-port": ok = ok && int.TryParse(value, out httpPort); i++; break;
                    default: ok = false; break;
                }

                if (!ok)
                    return Usage("bad argument " + arg);
            }

            if (user == Guid.Empty)
                return Usage("--user <guid> is required");

            var data = dataFile != null ? DesktopServer.LoadData(dataFile) : null;
            using (var server = DesktopServer.Start(user, bind, data, udpPort, httpPort, Console.Out))
            {
                Console.WriteLine("DesktopSync: user " + user + ", udp " + (server.UdpEndPoint?.ToString() ?? "off")
                    + ", listening on http://" + bind + ":" + server.HttpEndPoint.Port + DesktopServer.ServicePath);
                server.WaitForShutdown();
            }

            return 0;
        }

        static int Usage(string error)
        {
            Console.Error.WriteLine("DesktopSync: " + error);
            Console.Error.WriteLine("usage: DesktopSync --user <guid> [--data <file.json>] [--bind <ip>] [--udp-port 8766] [--http-port 8767]");
            return 2;
        }
    }
}
