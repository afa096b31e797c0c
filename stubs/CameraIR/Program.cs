// Stand-in for the IR camera of the live stream: runs the UDP service until Enter is pressed.
using System;
using System.Threading;

namespace CameraIR
{
    internal static class Program
    {
        /// <summary>CameraIR.exe [address] (default 127.0.0.1, port 50010).</summary>
        private static void Main(string[] args)
        {
            string adresse = args.Length > 0 ? args[0] : "127.0.0.1";
            using (var camera = new CameraSimulee(adresse))
            {
                camera.Demarrer();
                Console.WriteLine("IR camera stand-in on " + camera.Adresse + " (Enter stops it)");
                if (Console.ReadLine() == null)
                {
                    // No console input (started in the background): run until the process is stopped.
                    Thread.Sleep(Timeout.Infinite);
                }
            }
        }
    }
}
