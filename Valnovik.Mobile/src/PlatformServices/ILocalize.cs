using System.Globalization;

namespace Valnovik.Mobile.PlatformServices
{
    /// <summary>
    /// Reads and sets the culture used for localized text.
    /// </summary>
    public interface ILocalize
    {
        /// <summary>
        /// Get the current culture info of the device
        /// </summary>
        CultureInfo GetCurrentCultureInfo();

        /// <summary>
        /// Set the culture info
        /// </summary>
        void SetLocale(CultureInfo ci);
    }
}
