// Stand-in for Microsoft.AppCenter, .Analytics and .Crashes (not served by any registry here):
// the analytics service is not reached; each call writes one line to the console instead.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.AppCenter
{
	public static class AppCenter
	{
		public static void Start(string appSecret, params Type[] services)
		{
			Console.WriteLine($"[analytics] started: {string.Join(", ", services.Select(m => m.Name))}");
		}

		internal static string Format(IDictionary<string, string> properties)
		{
			return properties == null || properties.Count == 0
				? string.Empty
				: " {" + string.Join(", ", properties.Select(m => $"{m.Key}={m.Value}")) + "}";
		}
	}
}

namespace Microsoft.AppCenter.Analytics
{
	public static class Analytics
	{
		public static void TrackEvent(string name, IDictionary<string, string> properties = null)
		{
			Console.WriteLine($"[analytics] event: {name}{AppCenter.Format(properties)}");
		}
	}
}

namespace Microsoft.AppCenter.Crashes
{
	public static class Crashes
	{
		public static void TrackError(Exception exception, IDictionary<string, string> properties = null)
		{
			Console.WriteLine($"[analytics] error: {exception.GetType().Name}: {exception.Message}{AppCenter.Format(properties)}");
		}
	}
}
