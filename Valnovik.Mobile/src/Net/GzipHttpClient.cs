/*
 * Builds an HttpClient that asks for gzip or deflate responses and, where the handler supports it,
 * decompresses them automatically.
 */
using System.Net.Http;
using System.Text;
using Valnovik.Mobile.Services;

namespace Valnovik.Mobile.Net
{
	public static class GzipHttpClient
	{
		public static HttpClient Create()
		{
			var handler = new HttpClientHandler();
			
                if (handler.SupportsAutomaticDecompression)
                {
                    handler.AutomaticDecompression = System.Net.DecompressionMethods.Deflate | System.Net.DecompressionMethods.GZip;
                }
				
			
			var client = new HttpClient(handler);
			// Default headers go out on every request this client makes.
			client.DefaultRequestHeaders.Add("Accept-Encoding", new[] { "gzip", "deflate" });

			return client;
		}
	}
}
