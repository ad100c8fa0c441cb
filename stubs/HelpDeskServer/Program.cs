// Stand-in for the HelpDesk web API: the console start (`dotnet run --project stubs/HelpDeskServer [base address]`).
using System;
using System.Threading;

namespace HelpDeskServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var host = ServerHost.Start(args.Length > 0 ? args[0] : null);
            Console.WriteLine($"HelpDesk server listening on {host.BaseAddress} (Ctrl+C or end of input stops it)");
            var done = new ManualResetEventSlim();
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; done.Set(); };
            new Thread(() => { while (Console.In.ReadLine() != null) { } done.Set(); }) { IsBackground = true }.Start();
            done.Wait();
            ServerHost.Stop();
        }
    }
}
