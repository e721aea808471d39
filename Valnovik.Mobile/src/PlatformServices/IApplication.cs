/*
 * Platform hook that reports the app's version as a string.
 */
namespace Valnovik.Mobile.PlatformServices
{
    public interface IApplication
    {
        string GetVersion();
    }
}
