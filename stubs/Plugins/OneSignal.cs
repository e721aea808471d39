// Stand-in for Com.OneSignal's abstractions (not served by any registry here): the payload of a
// push notification as the push service hands it to the app.
using System.Collections.Generic;

namespace Com.OneSignal.Abstractions
{
	public class OSNotificationPayload
	{
		public string notificationID { get; set; }
		public string title { get; set; }
		public string body { get; set; }
		public Dictionary<string, object> additionalData { get; set; }
	}
}
