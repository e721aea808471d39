/*
 * Runs the main page's DisplayAlert on the main thread, so code on a background thread can raise
 * alerts. The returned task completes when the user closes the alert.
 */
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Valnovik.Mobile.Services
{
    /// <summary>
    /// Shows alerts on the main page, from any thread.
    /// </summary>
    public class AlertService : IAlertService
    {
        public Task DisplayAlert(string title, string message, string cancel)
        {
            return Device.InvokeOnMainThreadAsync(() => Application.Current.MainPage.DisplayAlert(title, message, cancel));
        }

        public Task<bool> DisplayAlert(string title, string message, string accept, string cancel)
        {
            // True when the accept button is chosen, false for cancel.
            return Device.InvokeOnMainThreadAsync(() => Application.Current.MainPage.DisplayAlert(title, message, accept, cancel));
        }
    }
}
