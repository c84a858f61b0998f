// Stand-in for the Yun Dian Tong POS online platform: starts PosOnlinePlatformServer.
// Usage: mono PosOnlinePlatform.exe [prefix, default http://127.0.0.1:8092/] [merchants file, default merchants.json beside the exe]
using System;
using System.IO;
using System.Threading;

namespace PosOnlinePlatform
{
    static class Program
    {
        static void Main(string[] args)
        {
            string prefix = args.Length > 0 ? args[0] : "http://127.0.0.1:8092/";
            string merchants = args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "merchants.json");
            using (var server = new PosOnlinePlatformServer(prefix, merchants))
            {
                server.Start();
                Console.WriteLine("POS online platform stand-in listening on {0} ({1})", prefix, merchants);
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
