/*
 * Passes a named coordinate to the platform maps for directions.
 */
namespace Valnovik.Mobile.PlatformServices
{
    public interface IMaps
    {
        void OpenMapsWithDirections(string name, double latitude, double longitude);
    }
}
