/*
 * Defines the locally kept notifications: read the visible ones, merge a batch in, and flag one as
 * deleted.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Valnovik.Mobile.Data.Models;

namespace Valnovik.Mobile.Data
{
    public interface INotificationsRepository : IRepository
    {
        Task<IList<NotificationData>> GetNotificationsAsync();

        Task UpdateNotificationsAsync(ICollection<NotificationData> notifications);

        Task SetNotificationDeletedAsync(int id);
    }
}
