// Stand-in for CamReport's web API: console start. Usage: mono CamReportApi.exe [port] (default 5080).
using System;
using System.Threading;

namespace CamReportApi
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 5080;
            using (var api = new ApiStandIn(port))
            {
                api.Start();
                Console.WriteLine(api.BaseUrl);
                Console.WriteLine("No card exists: cards are registered only by a test's own call. Ctrl+C stops.");

                var stop = new ManualResetEvent(false);
                Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
                stop.WaitOne();
            }
        }
    }
}
