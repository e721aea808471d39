/*
 * Moves a Xamarin.Forms map either to a fixed default region or to a region that shows all pins
 * plus an optional user location.
 */
using System.Linq;
using Plugin.Geolocator.Abstractions;
using Xamarin.Forms.Maps;
using Position = Xamarin.Forms.Maps.Position;

namespace Valnovik.Mobile.Extensions
{
	public static class MapExtensions
	{
		public static void MoveToDefaultRegion(this Map map)
		{
			map.MoveToRegion(MapSpan.FromCenterAndRadius(new Position(39.83, -98.58), Distance.FromMiles(1840)));
		}

		public static void ZoomToFitPins(this Map map, Position? userLocation = null)
		{
			var locations = map.Pins.Select(m => m.Position).ToList();

			if (userLocation != null)
			{
				locations.Add(userLocation.Value);
			}

			// One point has no extent, so a one-mile radius is used; with no points the map is not
			// moved.
			if (locations.Count == 1)
			{
				map.MoveToRegion(MapSpan.FromCenterAndRadius(locations[0], Distance.FromMiles(1)));
			}
			else if (locations.Count > 0)
			{
				var lowerLat = locations.Min(m => m.Latitude);
				var upperLat = locations.Max(m => m.Latitude);
				var lowerLong = locations.Min(m => m.Longitude);
				var upperLong = locations.Max(m => m.Longitude);

				var distance = GeolocatorUtils.CalculateDistance(
					lowerLat, lowerLong, upperLat, upperLong, GeolocatorUtils.DistanceUnits.Miles);

				var center = new Position((lowerLat + upperLat) / 2.0, (lowerLong + upperLong) / 2.0);

				// The radius is 0.75 of the box's corner-to-corner distance, so a 10-mile diagonal
				// gives 7.5 miles, more than the half needed to reach the corners.
				map.MoveToRegion(MapSpan.FromCenterAndRadius(center, Distance.FromMiles(distance * 0.75)));
			}
		}
	}
}
