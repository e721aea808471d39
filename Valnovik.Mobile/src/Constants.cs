/*
 * Holds string constants shared across the app: credential and app-id settings, an image resource
 * name, message names and the local database file name. Because they are const, their values are
 * copied into referencing code at compile time, so changing one means rebuilding that code.
 */
namespace Valnovik.Mobile
{
    public static class PrivateSettings
    {
        public const string NexmoApiKey = "NEXMO_API_KEY";
        public const string NexmoApiSecret = "NEXMO_API_SECRET";
    }

    public static class Constants
    {
        public const string OneSignalAppId = "ONESIGNAL_APP_ID";
    }

    public static class Images
    {
        public const string PlaceDefault = "PlaceDefault";
    }

    /// <summary>
    /// Names for app-wide messages. Each one is a distinct string, so subscribers tell them apart
    /// by value.
    /// </summary>
    public static class Messaging
    {
        public const string PageDisappearing = "PageDisappearing";
        public const string PushIdAvailable = "PushIdAvailable";
        public const string PushNotificationReceived = "PushNotificationReceived";
        public const string PushNotificationOpened = "PushNotificationOpened";
        public const string MembershipAdded = "MembershipAdded";
        public const string MembershipCanceled = "MembershipCanceled";
        public const string MembershipUpdated = "MembershipUpdated";
        public const string RefreshRequested = "RefreshRequested";
        public const string SettingsChanged = "SettingsChanged";
    }

    public static class Files
    {
        public const string Database = "valnovik.db";
    }
}
