// Stand-in for the Xamarin.Forms.Maps package (not served by any registry here): the map view,
// its pins and the region math, with no renderer behind them.
using System;
using System.Collections.ObjectModel;

namespace Xamarin.Forms.Maps
{
	public class Map : View
	{
		public static readonly BindableProperty HasScrollEnabledProperty =
			BindableProperty.Create(nameof(HasScrollEnabled), typeof(bool), typeof(Map), true);

		public static readonly BindableProperty HasZoomEnabledProperty =
			BindableProperty.Create(nameof(HasZoomEnabled), typeof(bool), typeof(Map), true);

		public bool HasScrollEnabled
		{
			get => (bool)GetValue(HasScrollEnabledProperty);
			set => SetValue(HasScrollEnabledProperty, value);
		}

		public bool HasZoomEnabled
		{
			get => (bool)GetValue(HasZoomEnabledProperty);
			set => SetValue(HasZoomEnabledProperty, value);
		}

		public ObservableCollection<Pin> Pins { get; } = new ObservableCollection<Pin>();

		public MapSpan VisibleRegion { get; private set; }

		public void MoveToRegion(MapSpan mapSpan)
		{
			VisibleRegion = mapSpan ?? throw new ArgumentNullException(nameof(mapSpan));
		}
	}

	public class Pin
	{
		public Position Position { get; set; }
		public string Label { get; set; }
		public string Address { get; set; }
	}

	public struct Position
	{
		public double Latitude { get; }
		public double Longitude { get; }

		public Position(double latitude, double longitude)
		{
			Latitude = latitude;
			Longitude = longitude;
		}
	}

	public class MapSpan
	{
		// Mean radius of the earth, and the length of one degree of latitude on it.
		const double EarthRadiusMeters = 6371000.0;
		const double MetersPerDegree = EarthRadiusMeters * Math.PI / 180.0;

		public Position Center { get; }
		public double LatitudeDegrees { get; }
		public double LongitudeDegrees { get; }

		public MapSpan(Position center, double latitudeDegrees, double longitudeDegrees)
		{
			Center = center;
			LatitudeDegrees = Math.Min(latitudeDegrees, 90.0);
			LongitudeDegrees = Math.Min(longitudeDegrees, 180.0);
		}

		/// <summary>
		/// The span whose height is twice the radius; a degree of longitude shrinks with the
		/// cosine of the latitude, so the span's width in degrees grows towards the poles.
		/// </summary>
		public static MapSpan FromCenterAndRadius(Position center, Distance radius)
		{
			var latitudeDegrees = 2 * radius.Meters / MetersPerDegree;
			var cos = Math.Cos(center.Latitude * Math.PI / 180.0);
			var longitudeDegrees = cos > 1e-9 ? latitudeDegrees / cos : 360.0;
			return new MapSpan(center, latitudeDegrees, longitudeDegrees);
		}
	}

	public struct Distance
	{
		const double MetersPerMile = 1609.344;

		public double Meters { get; }

		public Distance(double meters)
		{
			Meters = meters;
		}

		public static Distance FromMiles(double miles) => new Distance(miles * MetersPerMile);
	}
}
