/*
 * Platform-specific mapping from a OneSignal notification payload to the app's PushPayload.
 */
using Com.OneSignal.Abstractions;
using Valnovik.Mobile.Services;

namespace Valnovik.Mobile.PlatformServices
{
    public interface IConvert
    {
        PushPayload PushPayloadFromOSNotificationPayload(OSNotificationPayload payload);
    }
}
