// Stand-in for Com.OneSignal's abstractions (not served by any registry here): the payload of a
// push notification as the push service hands it to the app.
namespace Com.OneSignal.Abstractions
{
	public class OSNotificationPayload
	{
	}
}
