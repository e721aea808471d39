/*
 * Receives appearing and disappearing calls for a view.
 */
namespace Valnovik.Mobile.Types
{
    public interface IViewLifeCycle
    {
        void OnAppearing();
        void OnDisappearing();
    }
}
