// Stand-in for the NormeRo merchant API: mono NormeRo.exe PORT CLIENT_ID CLIENT_SECRET
using System;
using System.Threading;

namespace NormeRo
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            if (args.Length != 3 || !int.TryParse(args[0], out int port))
            {
                Console.Error.WriteLine("usage: NormeRo.exe PORT CLIENT_ID CLIENT_SECRET");
                return 2;
            }
            using (new NormeRoServer(port, args[1], args[2], Console.Out))
            {
                Console.WriteLine($"NormeRo stand-in listening on http://127.0.0.1:{port}/");
                Thread.Sleep(Timeout.Infinite);
            }
            return 0;
        }
    }
}
