// Stand-in for Xam.Plugin.Geolocator's abstractions (not served by any registry here): the
// position type and the distance helpers. The math is Xamarin.Essentials'.
using Xamarin.Essentials;

namespace Plugin.Geolocator.Abstractions
{
	/// <summary>
	/// This Position keeps only latitude and longitude; the plugin's class also carries values such
	/// as altitude, accuracy, heading, speed and a timestamp.
	/// </summary>
	public class Position
	{
		public double Latitude { get; set; }
		public double Longitude { get; set; }

		public Position(double latitude, double longitude)
		{
			Latitude = latitude;
			Longitude = longitude;
		}
	}

	public static class GeolocatorUtils
	{
		public enum DistanceUnits
		{
			Kilometers,
			Miles
		}

		public static double CalculateDistance(Position positionStart, Position positionEnd, DistanceUnits units = DistanceUnits.Kilometers)
		{
			return CalculateDistance(positionStart.Latitude, positionStart.Longitude, positionEnd.Latitude, positionEnd.Longitude, units);
		}

		public static double CalculateDistance(double latitudeStart, double longitudeStart, double latitudeEnd, double longitudeEnd, DistanceUnits units = DistanceUnits.Kilometers)
		{
			return Location.CalculateDistance(latitudeStart, longitudeStart, latitudeEnd, longitudeEnd,
				units == DistanceUnits.Miles ? Xamarin.Essentials.DistanceUnits.Miles : Xamarin.Essentials.DistanceUnits.Kilometers);
		}
	}
}
