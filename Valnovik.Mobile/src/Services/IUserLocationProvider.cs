/*
 * Gets the user's location asynchronously. The timeout is optional and defaults to null.
 */
using System;
using System.Threading.Tasks;

namespace Valnovik.Mobile.Services
{
    public interface IUserLocationProvider
    {
        Task<UserLocation> GetUserLocationAsync(TimeSpan? timeout = null);
    }
}
