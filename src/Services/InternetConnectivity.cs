/*
 * Checks internet connectivity by sending ICMP pings to one or more hosts, logging each reply to
 * the console and returning whether any succeeded.
 */
using System;
using System.Net.NetworkInformation;
using System.Threading.Tasks;

namespace WeldaTix.Services
{
    public static class InternetConnectivity
    {
        public static async Task<bool> CheckInternetAvailabilityAsync()
        {
            // Hosts are tried in order, with a 1000 ms timeout each; the first successful reply
            // returns true. CAMREPORTAI_CONNECTIVITY_HOST, when set, is the only host tried.
            string configuredHost = Environment.GetEnvironmentVariable("CAMREPORTAI_CONNECTIVITY_HOST");
            // The configured value is trimmed, so whitespace around it is ignored. A blank or
            // unset variable falls back to the two default hosts.
            string[] hosts = string.IsNullOrWhiteSpace(configuredHost)
                ? new[] { "www.google.com", "www.microsoft.com" }
                : new[] { configuredHost.Trim() };

            foreach (var host in hosts)
            {
                // An exception on any host returns false at once and later hosts are not tried.
                // Only a non-success reply moves on to the next host.
                try
                {
                    using (var ping = new Ping())
                    {
                        var reply = await ping.SendPingAsync(host, 1000);
                        LogAbout(reply, host);
                        if (reply.Status == IPStatus.Success)
                        {
                            return true;
                        }
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine($"Ping to {host} threw an exception: {ex.Message}");
                    return false;
                }
            }

            return false;
        }

        /// <summary>
        /// Only writes to the console and does not affect the result.
        /// </summary>
        private static void LogAbout(PingReply reply, string host)
        {
            if (reply.Status != IPStatus.Success)
            {
                Console.WriteLine($"Ping to {host} failed with status '{reply.Status}'");
            }
            else
            {
                Console.WriteLine($"Ping to {host} succeeded");

            }
        }
    }
}
