// Stand-in for the fax web API service: the console program.
//   FaxApi.exe <port> <data.json> <outboxDir>
// Serves http://127.0.0.1:<port>/ until the process is stopped (Ctrl+C, SIGTERM or kill); it
// needs no standard input, so it runs in the background as well.
using System;
using System.Threading;

namespace FaxApi
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port;
            if (args.Length != 3 || !int.TryParse(args[0], out port) || port < 0 || port > 65535)
            {
                Console.Error.WriteLine("usage: FaxApi.exe <port> <data.json> <outboxDir>");
                return 2;
            }

            var server = new FaxApiServer(port, args[1], args[2]);
            server.Start();
            Console.WriteLine("Fax API stand-in listening on {0}/ (data {1}, outbox {2})", server.Endpoint, args[1], server.OutboxDir);

            var stopped = new ManualResetEvent(false);
            Console.CancelKeyPress += (s, e) =>
            {
                e.Cancel = true;
                stopped.Set();
            };
            stopped.WaitOne();
            server.Stop();
            return 0;
        }
    }
}
