/*
 * Exposes the user auth token held in the injected app settings.
 */
using Valnovik.Mobile.Settings;

namespace Valnovik.Mobile.Net
{
    public class AuthTokenProvider : IAuthTokenProvider
    {
        readonly IAppSettings _settings;
        /// <summary>
        /// Read anew on every access, so later changes to the settings token show up here.
        /// </summary>
        public string AuthToken => _settings.UserAuthToken;

        public AuthTokenProvider(IAppSettings settings)
        {
            _settings = settings;
        }
    }
}
