// Stand-in for the mobile platforms: starts MobilePlatformServer.
// Usage: mono MobilePlatform.exe [prefix, default http://127.0.0.1:8097/] [apps file, default apps.json beside the exe]
//        [media folder, default media beside the exe]
using System;
using System.IO;
using System.Threading;

namespace MobilePlatform
{
    static class Program
    {
        static void Main(string[] args)
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            string prefix = args.Length > 0 ? args[0] : "http://127.0.0.1:8097/";
            string apps = args.Length > 1 ? args[1] : Path.Combine(dir, "apps.json");
            string media = args.Length > 2 ? args[2] : Path.Combine(dir, "media");
            using (var server = new MobilePlatformServer(prefix, apps, media))
            {
                server.Start();
                Console.WriteLine("mobile platform stand-in listening on {0} ({1}, {2})", prefix, apps, media);
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
