/*
 * Gives the version of this assembly as four dot-separated numbers, such as 1.2.0.0.
 */
using Valnovik.Mobile.PlatformServices;
using Xamarin.Forms;

[assembly: Dependency(typeof(ApplicationInfo))]

namespace Valnovik.Mobile.PlatformServices
{
    public class ApplicationInfo : IApplication
    {
        public string GetVersion()
        {
            return typeof(ApplicationInfo).Assembly.GetName().Version.ToString();
        }
    }
}
