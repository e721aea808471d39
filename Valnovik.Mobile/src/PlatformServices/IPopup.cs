/*
 * Shows a Xamarin.Forms page as a popup and dismisses it, both asynchronously.
 */
using System.Threading.Tasks;
using Valnovik.Mobile.Views;
using Xamarin.Forms;

namespace Valnovik.Mobile.PlatformServices
{
    public interface IPopup
    {
        Task ShowPopupAsync(Page popup);
        Task DismissAsync();
    }
}
