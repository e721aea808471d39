/*
 * Alert dialogs. The one-button form only completes, while the two-button form returns a bool.
 */
using System.Threading.Tasks;

namespace Valnovik.Mobile.Services
{
    public interface IAlertService
    {
        Task DisplayAlert(string title, string message, string cancel);
        Task<bool> DisplayAlert(string title, string message, string accept, string cancel);
    }
}
