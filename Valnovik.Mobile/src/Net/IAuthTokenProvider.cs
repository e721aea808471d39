/*
 * Exposes the current authentication token as a read-only string.
 */
namespace Valnovik.Mobile.Net
{
    public interface IAuthTokenProvider
    {
        string AuthToken { get; }
    }
}
