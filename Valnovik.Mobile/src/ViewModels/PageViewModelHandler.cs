/*
 * Connects one Xamarin.Forms page to the IViewModelHandler contract. Busy changes show or dismiss
 * a HUD. Network-busy changes toggle the page's IsBusy indicator on iOS only. Alerts and choices
 * are shown on the page, and IsActive reports whether the page has focus.
 */
using System.Threading.Tasks;
using Valnovik.Mobile.Helpers;
using Valnovik.Mobile.Resources;
using Xamarin.Forms;

namespace Valnovik.Mobile.ViewModels
{
    public class PageViewModelHandler : IViewModelHandler
    {
        private readonly Page _page;

        /// <summary>
        /// Defaults to true. When false, OnBusyChanged neither shows nor dismisses the HUD.
        /// </summary>
        public bool ShowHudWhenBusy { get; set; } = true;

        public bool IsActive => _page.IsFocused;

        public PageViewModelHandler(Page page)
        {
            _page = page;
        }

        public void OnBusyChanged(bool busy)
        {
            if (!ShowHudWhenBusy)
                return;

            if (busy)
            {
                Hud.Show();
                return;
            }

            Hud.Dismiss();
        }

        public void OnNetworkBusyChanged(bool busy)
        {
            // On other platforms the network-busy signal is ignored.
            if (Device.RuntimePlatform == Device.iOS)
                _page.IsBusy = busy;
        }

        public Task DisplayAlert(string title, string message, string cancel)
        {
            // Each null argument is replaced by its generic resource string, so callers can pass
            // only the parts they have.
            return _page.DisplayAlert(
                title ?? Strings.Alert_Title_Generic,
                message ?? Strings.Error_Generic,
                cancel ?? Strings.Common_OK);
        }

        public Task<bool> MakeChoice(string title, string message, string accept, string cancel)
        {
            // Unlike DisplayAlert above, nulls are passed through unchanged; the task yields true
            // when the accept button is chosen.
            return _page.DisplayAlert(title, message, accept, cancel);
        }
    }
}
