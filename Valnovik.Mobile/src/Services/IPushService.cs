/*
 * Push registration, started by a single parameterless Register call.
 */
namespace Valnovik.Mobile.Services
{
    public interface IPushService
    {
        void Register();
    }
}
