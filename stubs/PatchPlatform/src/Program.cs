// Stand-in for the patch platform: starts PatchPlatformServer.
// Usage: mono PatchPlatform.exe [prefix, default http://127.0.0.1:8091/] [data file, default platform.json beside the exe]
using System;
using System.IO;
using System.Threading;

namespace PatchPlatform
{
    static class Program
    {
        static void Main(string[] args)
        {
            string prefix = args.Length > 0 ? args[0] : "http://127.0.0.1:8091/";
            string dataFile = args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "platform.json");
            using (PatchPlatformServer server = new PatchPlatformServer(prefix, dataFile))
            {
                server.Start();
                Console.WriteLine("patch platform stand-in listening on {0} ({1})", prefix, dataFile);
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
