// Part of the engine stand-in, and not Unity's API: the hosts that the host maps to this machine, where a web
// request (WWW) may go. No other host is reached: a request to it fails at once, and nothing leaves the machine.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static partial class EngineHost
    {
        private static readonly Dictionary<string, string> localHosts = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Sends the requests for a host (as the code names it, e.g. "bugs.example") over plain HTTP to an
        /// address of this machine ("127.0.0.1:8089", "localhost:8089"); any other address is refused.
        /// </summary>
        public static void MapHost(string host, string address)
        {
            Uri local;
            if (!Uri.TryCreate("http://" + address + "/", UriKind.Absolute, out local) || !local.IsLoopback)
            {
                throw new ArgumentException("Only an address of this machine can stand for a host: " + address);
            }
            localHosts[host] = local.Authority;
        }

        /// <summary>The address of this machine that a host is mapped to; false for every other host.</summary>
        internal static bool TryGetLocalAddress(string host, out string address)
        {
            return localHosts.TryGetValue(host, out address);
        }
    }
}
