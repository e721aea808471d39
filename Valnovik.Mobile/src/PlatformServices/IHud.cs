/*
 * Progress overlay: SetOptions sets its look, ShowProgess shows it with a message, and Dismiss
 * hides it.
 */
namespace Valnovik.Mobile.PlatformServices
{
    public enum HudStyle
    {
        Default,
        Dark,
    }

    public enum HudMaskType
    {
        None,
        Clear,
        Black,
    }

    public interface IHud
    {
        void SetOptions(HudOptions options);
        void ShowProgess(string message);
        void Dismiss();
    }
}
