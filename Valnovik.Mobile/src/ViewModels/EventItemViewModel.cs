using System;
using System.Globalization;
using Valnovik.Mobile.Resources;
using WhiteLabel.Shared.DTOs;

namespace Valnovik.Mobile.ViewModels
{
    /// <summary>
    /// One row of a membership's event list, with its start shown in local time.
    /// </summary>
    public class EventItemViewModel
    {
        public Event Event { get; }
        public string Title { get; }
        public string Day { get; }
        public string Month { get; }
        public string FullDate { get; }

        public EventItemViewModel(Event @event)
        {
            var culture = Strings.Culture ?? CultureInfo.CurrentCulture;
            var start = @event.StartDate.ToLocalTime();

            Event = @event;
            Title = @event.Title;
            // For example "14" and "DEC".
            Day = start.ToString("%d", culture);
            Month = start.ToString("MMM", culture).ToUpper(culture);
            FullDate = FormatFullDate(start);
        }

        /// <summary>
        /// Weekday, month and day, and time, for example "Monday, December 14, 6:00 PM".
        /// </summary>
        public static string FormatFullDate(DateTime localDate)
        {
            return string.Format(Strings.Culture ?? CultureInfo.CurrentCulture, "{0:dddd}, {0:M}, {0:t}", localDate);
        }
    }
}
