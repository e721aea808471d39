using WhiteLabel.Shared.Models;

namespace Valnovik.Mobile.Services
{
    /// <summary>
    /// The app's own form of an opened push notification.
    /// </summary>
    public class PushPayload
    {
        public NotificationCategory Category { get; set; }

        /// <summary>
        /// The merchant id of the membership the notification is about.
        /// </summary>
        public int AppId { get; set; }
    }
}
