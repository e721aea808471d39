/*
 * Backs a store location page. The constructor computes the open status text for the current
 * moment. It also builds the week's hours as seven rows of day name and hours text in the
 * culture's week order, each reading its times from the location's hours by day number. Directions
 * open in the platform maps app only when both coordinates exist.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Valnovik.Mobile.Extensions;
using Valnovik.Mobile.PlatformServices;
using Valnovik.Mobile.Resources;
using WhiteLabel.Shared.DTOs;
using WhiteLabel.Shared.Models;
using Xamarin.Forms;

namespace Valnovik.Mobile.ViewModels
{
    /// <summary>
    /// One store location: its address, current open status and the week's hours.
    /// </summary>
    public class LocationDetailViewModel
    {
        private readonly Location _location;

        public string Address => _location.Address;

        public string OpenStatus { get; }

        /// <summary>
        /// Seven rows, starting on the culture's first day of the week.
        /// </summary>
        public IReadOnlyList<LocationHoursItemViewModel> Hours { get; }

        public bool HasLocation => _location.Latitude != null && _location.Longitude != null;

        public LocationDetailViewModel(Location location)
        {
            _location = location;

            // DateTime.Now is read once here, so the status reflects when the page was built and
            // does not change while it stays open.
            OpenStatus = location.Hours.GetOpenStatusText(DateTime.Now);

            var culture = Strings.Culture ?? CultureInfo.CurrentCulture;
            var days = location.Hours.ToList();
            var firstDay = (int) culture.DateTimeFormat.FirstDayOfWeek;

            // Example: a culture whose week starts on Monday gives firstDay 1, so i runs 1 to 7
            // and i % 7 yields Monday through Saturday, then Sunday as 0. Each day's number also
            // indexes days, which must therefore hold seven entries in DayOfWeek order, Sunday
            // first.
            Hours = Enumerable.Range(firstDay, 7)
                .Select(i => (DayOfWeek) (i % 7))
                .Select(m => new LocationHoursItemViewModel(culture.DateTimeFormat.GetDayName(m), FormatHours(days[(int) m])))
                .ToList();
        }

        public void GetDirections()
        {
            if (!HasLocation)
                return;

            DependencyService.Get<IMaps>().OpenMapsWithDirections(Address, _location.Latitude.Value, _location.Longitude.Value);
        }

        /// <summary>
        /// A day missing either time is closed; otherwise for example "9:00 AM – 5:00 PM".
        /// </summary>
        private static string FormatHours(BusinessDay day)
        {
            // A null entry for the day also counts as closed.
            if (day?.Open == null || day.Close == null)
                return Strings.LocationDetail_Closed;

            return $"{day.Open.Value.ToTimeString()} – {day.Close.Value.ToTimeString()}";
        }
    }

    public class LocationHoursItemViewModel
    {
        public string Day { get; }
        public string Text { get; }

        public LocationHoursItemViewModel(string day, string text)
        {
            Day = day;
            Text = text;
        }
    }
}
