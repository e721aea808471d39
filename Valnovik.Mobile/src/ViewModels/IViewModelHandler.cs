/*
 * Host for a view model. It tracks busy and network-busy changes, can show a HUD while busy,
 * reports whether it is active, and shows alerts and accept-or-cancel choices.
 */
using System.Threading.Tasks;

namespace Valnovik.Mobile.ViewModels
{
    public interface IViewModelHandler
    {
        bool ShowHudWhenBusy { get; set; }
        bool IsActive { get; }

        void OnBusyChanged(bool busy);
        void OnNetworkBusyChanged(bool busy);
        Task DisplayAlert(string title, string message, string cancel);
        Task<bool> MakeChoice(string title, string message, string accept, string cancel);
    }
}
