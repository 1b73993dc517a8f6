// Stand-in for the web API (stubs/WebApi): command-line start.
//   dotnet run --project stubs/WebApi -- --port 5099 [--data <file.json>] [--activate-all]
using System;
using Microsoft.Extensions.Hosting;

namespace WebApi
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port = 5099;
            string dataFile = null;
            bool activateAll = false;
            for (int i = 0; i < args.Length; i++)
            {
                string a = args[i];
                string value = null;
                int eq = a.IndexOf('=');
                if (eq > 0)
                {
                    value = a.Substring(eq + 1);
                    a = a.Substring(0, eq);
                }

                switch (a)
                {
                    case "--port":
                        if (!int.TryParse(value ?? (i + 1 < args.Length ? args[++i] : null), out port) || port < 0 || port > 65535)
                        {
                            Console.Error.WriteLine("--port needs a number 0-65535");
                            return 2;
                        }
                        break;
                    case "--data":
                        dataFile = value ?? (i + 1 < args.Length ? args[++i] : null);
                        break;
                    case "--activate-all":
                        activateAll = true;
                        break;
                    default:
                        Console.Error.WriteLine("usage: WebApi [--port <n>] [--data <file.json>] [--activate-all]");
                        return 2;
                }
            }

            var app = WebApiServer.Start(port, dataFile, activateAll);
            Console.WriteLine($"WebApi stand-in listening on {WebApiServer.AddressOf(app)} (Ctrl+C stops)");
            app.WaitForShutdown();
            return 0;
        }
    }
}
