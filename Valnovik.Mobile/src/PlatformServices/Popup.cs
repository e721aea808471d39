using System.Threading.Tasks;
using Valnovik.Mobile.PlatformServices;
using Xamarin.Forms;

[assembly: Dependency(typeof(Popup))]

namespace Valnovik.Mobile.PlatformServices
{
    /// <summary>
    /// Shows a popup page as a modal page over the app.
    /// </summary>
    public class Popup : IPopup
    {
        public Task ShowPopupAsync(Page popup)
        {
            return Application.Current.MainPage.Navigation.PushModalAsync(popup, false);
        }

        public Task DismissAsync()
        {
            return Application.Current.MainPage.Navigation.PopModalAsync(false);
        }
    }
}
