/*
 * Reads the UI culture and sets both the formatting and the UI culture, but only on the calling
 * thread; other threads keep their own cultures.
 */
using System.Globalization;
using System.Threading;
using Valnovik.Mobile.PlatformServices;
using Xamarin.Forms;

[assembly: Dependency(typeof(Localize))]

namespace Valnovik.Mobile.PlatformServices
{
    public class Localize : ILocalize
    {
        public CultureInfo GetCurrentCultureInfo()
        {
            return CultureInfo.CurrentUICulture;
        }

        public void SetLocale(CultureInfo ci)
        {
            Thread.CurrentThread.CurrentCulture = ci;
            Thread.CurrentThread.CurrentUICulture = ci;
        }
    }
}
