// Stand-in for the customer web API that can't be had here: runs the stub server until Ctrl-C.
// Usage: dotnet run --project stubs/ApiServer -- http://127.0.0.1:5080
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Hosting;

namespace Valnovik.ApiServer
{
	internal static class Program
	{
		private static async Task Main(string[] args)
		{
			var url = args.Length > 0 ? args[0] : "http://127.0.0.1:5080";
			var app = await Server.StartAsync(url);
			Console.WriteLine($"Valnovik customer API stand-in listening on {url.TrimEnd('/')}/api/customer/ (Ctrl-C to stop)");
			await app.WaitForShutdownAsync();
		}
	}
}
