/*
 * Wraps a Location for list display. The constructor keeps the address text before the first comma
 * and builds a map position only when both coordinates are present. Every assignment to
 * UserLocation rebuilds DetailText from the open status and, when both positions exist, the
 * distance in miles.
 */
using System;
using System.Linq;
using WhiteLabel.Shared.DTOs;
using Valnovik.Mobile.Extensions;
using Valnovik.Mobile.Services;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Plugin.Geolocator.Abstractions;

namespace Valnovik.Mobile.ViewModels
{
	public class LocationItemViewModel : BindableObject
	{
		public static readonly BindableProperty DetailTextProperty =
			BindableProperty.Create (nameof (DetailText), typeof (string), typeof (LocationItemViewModel));

		UserLocation _userLocation;

		public Location Location { get; }

		public Xamarin.Forms.Maps.Position? Position { get; }

		public string Address { get; }

		public string DetailText
		{
			get { return (string) GetValue (DetailTextProperty); }
			set { SetValue (DetailTextProperty, value); }
		}

		public UserLocation UserLocation
		{
			get { return _userLocation; }
			set
			{
				_userLocation = value;
				OnUserLocationUpdated ();
			}
		}

		public double Distance { get; private set; }

		public LocationItemViewModel (Location location, UserLocation userLocation)
		{
			Location = location;
			// Only the part before the first comma is kept, so "12 Main St, Springfield" becomes
			// "12 Main St"; an address with no comma is kept whole.
			Address = Location.Address.Split (',').First ();

			if (Location.Latitude != null && Location.Longitude != null)
			{
				Position = new Xamarin.Forms.Maps.Position (Location.Latitude.Value, Location.Longitude.Value);
			}

			// This assignment goes through the property after Position is set, so
			// OnUserLocationUpdated can already use the position and DetailText is filled at
			// construction.
			UserLocation = userLocation;
		}

		void OnUserLocationUpdated ()
		{
			if (Position != null && UserLocation != null)
			{
				var sourcePosition = new Plugin.Geolocator.Abstractions.Position (Position.Value.Latitude, Position.Value.Longitude);
				var targetPosition = new Plugin.Geolocator.Abstractions.Position (UserLocation.Latitude, UserLocation.Longitude);

				Distance = GeolocatorUtils.CalculateDistance (
					          sourcePosition,
					          targetPosition,
					          GeolocatorUtils.DistanceUnits.Miles);

				// N1 rounds to one decimal place, so a distance of 2.345 shows as "<status> | 2.3
				// mi".
				DetailText = string.Format ("{0} | {1:N1} mi", GetOpenStatusText (), Distance);
			}
			else
			{
				// Distance is not reset on this path and keeps its last computed value, which is 0
				// if it was never computed.
				DetailText = GetOpenStatusText ();
			}
		}

		string GetOpenStatusText ()
		{
			// The status is evaluated at the current local time, so it only changes when
			// UserLocation is assigned again.
			return Location.Hours.GetOpenStatusText (DateTime.Now);
		}
	}
}
