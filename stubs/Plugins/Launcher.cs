// Stand-in for Xamarin.Essentials' Launcher (the served package is a reference build that only
// throws): the device's browser. OpenAsync prints the address it would open as one line
// "[browser] <address>" and records it in OpenedAddresses, in order.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Launcher
    {
        private static readonly object _lock = new object();

        public static List<string> OpenedAddresses { get; } = new List<string>();

        public static Task OpenAsync(string uri)
        {
            if (string.IsNullOrWhiteSpace(uri))
                throw new ArgumentNullException(nameof(uri));

            lock (_lock)
            {
                OpenedAddresses.Add(uri);
            }
            Console.WriteLine($"[browser] {uri}");
            return Task.CompletedTask;
        }

        public static Task OpenAsync(Uri uri)
        {
            if (uri == null)
                throw new ArgumentNullException(nameof(uri));

            return OpenAsync(uri.OriginalString);
        }
    }
}
