/*
 * Starts an asynchronous ping and passes the address as the user token, so the callback can tell
 * which host replied.
 */
using System.Net.NetworkInformation;

namespace Pritara.SimpleHostMonitor.Desktop
{
    class Pinger
    {
        public static void Ping(string ip, PingCompletedEventHandler callback)
        {
            var ping = new Ping();
            ping.PingCompleted += callback;
            ping.SendAsync(ip, ip);
        }
    }
}
