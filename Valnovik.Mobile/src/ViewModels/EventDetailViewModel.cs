/*
 * Backs an event's detail page. The constructor turns the event's start and end into one display
 * string, and its nullable coordinates into a flag plus plain values. LoadRemoteAsync then fetches
 * the details text by the event's Id. Adding to the calendar and getting directions pass the
 * event's fields to platform services obtained through DependencyService.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;
using Valnovik.Mobile.Net;
using Valnovik.Mobile.PlatformServices;
using Valnovik.Mobile.Resources;
using WhiteLabel.Shared.DTOs;
using Xamarin.Forms;

namespace Valnovik.Mobile.ViewModels
{
    /// <summary>
    /// One event: its summary is known at construction, its details text is loaded from the server.
    /// </summary>
    public class EventDetailViewModel : RemoteViewModel
    {
        public static readonly BindableProperty DetailsProperty =
            BindableProperty.Create(nameof(Details), typeof (string), typeof (EventDetailViewModel));

        private readonly IApiClient _apiClient;
        private readonly Event _event;

        public string Title => _event.Title;
        public string Address => _event.Address;
        public string Date { get; }
        public bool HasLocation { get; }
        public double Latitude { get; }
        public double Longitude { get; }

        public string Details
        {
            get { return (string) GetValue(DetailsProperty); }
            set { SetValue(DetailsProperty, value); }
        }

        public EventDetailViewModel(IViewModelHandler handler, IApiClient apiClient, Event @event)
            : base(handler)
        {
            _apiClient = apiClient;
            _event = @event;

            _apiClient.SetCancellationTokenSource(this);

            // Both ends are converted to local time first, so FormatDate's same-day test compares
            // the user's own calendar dates.
            Date = FormatDate(@event.StartDate.ToLocalTime(), @event.EndDate.ToLocalTime());

            // Latitude and Longitude fall back to 0 when missing, so HasLocation, not a zero
            // check, tells whether the coordinates are real.
            HasLocation = @event.Latitude != null && @event.Longitude != null;
            Latitude = @event.Latitude ?? 0;
            Longitude = @event.Longitude ?? 0;
        }

        protected override Task LoadLocalAsync()
        {
            return Task.CompletedTask;
        }

        protected override async Task LoadRemoteAsync()
        {
            var details = await _apiClient.GetEventDetailsAsync(_event.Id);
            // A null response leaves Details null instead of throwing.
            Details = details?.Details;
        }

        public async Task AddToCalendarAsync()
        {
            // The stored StartDate and EndDate are passed as they are, not the local conversions
            // used to build Date.
            var added = await DependencyService.Get<ICalendar>().InsertEventAsync(Title, Address, _event.StartDate, _event.EndDate);

            await InvokeDisplayAlert(Strings.Alert_Title_Generic,
                added ? Strings.Alert_EventAddedToCalendar : Strings.Alert_EventNotAddedToCalendar);
        }

        public void GetDirections()
        {
            DependencyService.Get<IMaps>().OpenMapsWithDirections(Title, Latitude, Longitude);
        }

        /// <summary>
        /// An event within one day repeats only the end time, for example
        /// "Monday, December 14, 6:00 PM – 9:00 PM".
        /// </summary>
        private static string FormatDate(DateTime start, DateTime end)
        {
            // Example: a start of Monday 6:00 PM and an end of Tuesday 1:00 AM fall on different
            // dates, so the end gets the full weekday-and-date form instead of only its time.
            var endText = start.Date == end.Date
                ? end.ToString("t", Strings.Culture ?? CultureInfo.CurrentCulture)
                : EventItemViewModel.FormatFullDate(end);

            return $"{EventItemViewModel.FormatFullDate(start)} – {endText}";
        }
    }
}
