// Stands in for launching the app on the phone: reads the settings, starts the app (optionally
// opened by an app link, the first argument) and keeps the phone on until Ctrl-C.
using System;
using System.Linq;
using System.Threading;

namespace Valnovik.Phone
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            foreach (var name in new[] { "VALNOVIK_API_URL", "VALNOVIK_DATA", "VALNOVIK_LOCATION", "VALNOVIK_CONTACTS" })
                Console.WriteLine($"[phone] {name}={Environment.GetEnvironmentVariable(name) ?? "(unset)"}");
            Console.WriteLine($"[phone] data folder {PhoneHost.DataFolder}");

            AppDomain.CurrentDomain.UnhandledException += (s, e) => Console.WriteLine($"[crash] {e.ExceptionObject}");
            try
            {
                PhoneHost.Start(args.FirstOrDefault());
            }
            catch (Exception e)
            {
                Console.WriteLine($"[crash] the app did not start: {e}");
                return 1;
            }

            var stop = new ManualResetEventSlim();
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
            stop.Wait();
            Console.WriteLine("[phone] off");
            return 0;
        }
    }
}
