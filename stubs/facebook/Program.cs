// Stand-in for Facebook's servers: starts FacebookServer on 127.0.0.1 and the given port.
using System;
using System.IO;
using System.Threading;

namespace FacebookStub
{
    public static class Program
    {
        /// <summary>
        /// FacebookStub.exe PORT [DATAFILE]; the data file defaults to facebook-data.xml beside the program.
        /// </summary>
        public static int Main(string[] args)
        {
            int port;
            if (args.Length < 1 || !int.TryParse(args[0], out port))
            {
                Console.Error.WriteLine("usage: FacebookStub.exe PORT [DATAFILE]");
                return 2;
            }
            string dataFile = args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "facebook-data.xml");
            FacebookServer server = new FacebookServer(dataFile);
            server.Start(port);
            Console.WriteLine("Facebook stand-in listening on " + server.Address + " (data: " + dataFile + "). Ctrl+C stops it.");
            new ManualResetEvent(false).WaitOne();
            return 0;
        }
    }
}
