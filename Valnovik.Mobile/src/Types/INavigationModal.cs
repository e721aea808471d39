/*
 * Modal contract with a single OnDone callback that takes no arguments.
 */
namespace Valnovik.Mobile.Types
{
    public interface INavigationModal
    {
        void OnDone();
    }
}
