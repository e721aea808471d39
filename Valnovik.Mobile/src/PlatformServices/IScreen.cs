/*
 * Sets screen brightness and can save the current level and restore it later.
 */
namespace Valnovik.Mobile.PlatformServices
{
    public interface IScreen
    {
        void SaveBrightness();
        void RestoreBrightness();
        void SetBrightness(float brightness);
    }
}
