// Stand-in for the school portal and plugin server: command line entry point.
using System;
using System.Threading;

namespace ZenleRo.Portal
{
    public class Program
    {
        public static void Main(string[] args)
        {
            int port = 0;
            string data = null;
            for (int i = 0; i + 1 < args.Length; i++)
            {
                if (args[i] == "--port")
                {
                    port = int.Parse(args[++i]);
                }
                else if (args[i] == "--data")
                {
                    data = args[++i];
                }
            }
            var server = new PortalServer(data);
            server.Start(port);
            Console.WriteLine("ZENLERO_HOSTS=" + server.Hosts);
            Console.Out.Flush();
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
