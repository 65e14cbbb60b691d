// Stand-in for iikoFront: loads the plugin and reads the staff's commands on standard input.
using System;

namespace Front
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.Error.WriteLine("usage: Front.exe PLUGIN_DLL CONFIGS_DIR");
                return 2;
            }
            var host = new FrontHost(args[1], Console.In, Console.Out);
            host.LoadPlugin(args[0]);
            Console.WriteLine("iikoFront stand-in ready: menu | order FILE | delete FILE | quit");
            string line;
            while ((line = Console.ReadLine()) != null && host.Execute(line))
            {
            }
            host.Plugin.Dispose();
            return 0;
        }
    }
}
