/*
 * Runs the signed-in app through an event's detail page and a membership's info tab, and checks
 * BusinessHours.GetOpenStatusText on its own. The two UI tests read views inside TestApp.Invoke
 * and use TestApp.WaitFor wherever a result arrives later: API data, alerts, opened URIs or pushed
 * pages. The open-status test builds its week by hand and starts no app. Expected texts are built
 * from the same Strings resources the app uses, so they follow changes to those texts.
 */
using System;
using System.IO;
using System.Linq;
using Valnovik.Mobile.Extensions;
using Valnovik.Mobile.Pages;
using Valnovik.Mobile.Resources;
using Valnovik.Mobile.ViewModels;
using Valnovik.Mobile.Views;
using Valnovik.Phone;
using WhiteLabel.Shared.Models;
using Xamarin.Forms;
using Xunit;

namespace Valnovik.Tests
{
	public class EventsAndInfoTests
	{
		[Fact]
		public void EventDetail_AddToCalendar_WritesTheCalendarFile()
		{
			TestApp.StartSignedIn(out _, 1);
			var page = TestApp.OpenDetail(0, 2);
			// The event row is found as an EventItemView in the opened page; its title confirms
			// which event the rest of the test works on.
			var item = TestApp.Invoke(() => TestApp.Find<EventItemView>(page));
			Assert.Equal("Latte Art Workshop", TestApp.Invoke(() => ((EventItemViewModel)item.BindingContext).Title));

			TestApp.Tap(item);
			// Tapping pushes the detail page asynchronously, so the test waits for it before
			// reading its view model.
			TestApp.WaitFor(() => TestApp.TopPage() is EventDetailPage, "the event detail");
			var detail = TestApp.Invoke(() => TestApp.TopPage());
			var viewModel = TestApp.Invoke(() => (EventDetailViewModel)detail.BindingContext);
			// The details are filled in after the page appears, so the map's single pin is only
			// checked once Details is non-empty.
			TestApp.WaitFor(() => !string.IsNullOrEmpty(viewModel.Details), "the event's details from the API");
			Assert.Single(TestApp.Invoke(() => TestApp.Find<Xamarin.Forms.Maps.Map>(detail).Pins));

			TestApp.Click(detail, Strings.EventDetail_AddToCalendar);
			// Recorded alerts end with their message after a '|', so EndsWith matches the message
			// whatever comes before it.
			TestApp.WaitFor(() => TestApp.LastAlert()?.EndsWith(Strings.Alert_EventAddedToCalendar) == true, "the outcome alert");
			// The calendar entry is written as an iCalendar file in the phone's data folder, and
			// its SUMMARY line carries the event title.
			var calendar = File.ReadAllText(Path.Combine(PhoneHost.DataFolder, "calendar.ics"));
			Assert.Contains("SUMMARY:Latte Art Workshop", calendar);

			TestApp.Click(detail, Strings.EventDetail_GetDirections);
			// Directions are handed over as a URI, so the test waits for one containing this text
			// to appear in PhoneHost.OpenedUris.
			TestApp.WaitFor(() => PhoneHost.OpenedUris.Any(m => m.Contains("43.6195")), "the directions");
		}

		[Fact]
		public void InfoTab_ListsTheLocations_WithOpenStatusAndDistance()
		{
			// The 0.3 mi asserted below depends on this value; the finally block clears it so that
			// tests run after this one in the same process do not see it.
			Environment.SetEnvironmentVariable("VALNOVIK_LOCATION", "43.6150,-116.2023");
			try
			{
				TestApp.StartSignedIn(out _, 1);
				var page = TestApp.OpenDetail(0, 0);

				// The info tab is taken to be the last TabItem of the page.
				var infoTab = TestApp.Invoke(() => TestApp.Descendants(page).OfType<TabItem>().Last());
				TestApp.Tap(infoTab);
				var info = TestApp.Invoke(() => TestApp.Find<InfoView>(page));
				// Locations load after the tab opens; the wait ends when both rows are built.
				TestApp.WaitFor(() => TestApp.Descendants(info).OfType<LocationItemView>().Count() == 2, "the locations");

				var rows = TestApp.Invoke(() => TestApp.Descendants(info).OfType<LocationItemView>().Select(m => (LocationItemViewModel)m.BindingContext).ToList());
				Assert.Equal("702 W Idaho St", rows[0].Address);
				// Only the end of DetailText is checked: the distance comes last, after a '|'
				// separator.
				Assert.EndsWith("| 0.3 mi", rows[0].DetailText);
				// The map carries as many pins as there are location rows, two here.
				Assert.Equal(2, TestApp.Invoke(() => TestApp.Find<CustomMap>(info).Pins.Count));
				Assert.False(string.IsNullOrEmpty(TestApp.Invoke(() => ((InfoViewModel)info.BindingContext).AboutText)));

				TestApp.Tap(TestApp.Invoke(() => TestApp.Descendants(info).OfType<LocationItemView>().First()));
				// The location detail opens as a modal page, so it is looked for at the top of the
				// modal stack.
				TestApp.WaitFor(() => Application.Current.MainPage.Navigation.ModalStack.LastOrDefault() is LocationDetailPage, "the location popup");
			}
			finally
			{
				Environment.SetEnvironmentVariable("VALNOVIK_LOCATION", null);
			}
		}

		[Fact]
		public void OpenStatusText_CoversEachBranch()
		{
			// A closed day is a BusinessDay with no hours set; nineToFive is open from 09:00 to
			// 17:00.
			var nineToFive = new BusinessDay { Open = TimeSpan.FromHours(9), Close = TimeSpan.FromHours(17) };
			var closed = new BusinessDay();
			// Wednesday 2026-12-16.
			var wednesday = new DateTime(2026, 12, 16);
			// Builds a week open only on the given days; Thursday and Friday default to closed, as
			// do all the other days.
			BusinessHours Week(BusinessDay weekday, BusinessDay thursday = null, BusinessDay friday = null) => new BusinessHours
			{
				Sunday = closed, Monday = closed, Tuesday = closed, Wednesday = weekday, Thursday = thursday ?? closed, Friday = friday ?? closed, Saturday = closed
			};

			// At Wednesday 10:00, inside 09:00 to 17:00, the text names the closing time,
			// Wednesday 17:00.
			Assert.Equal(string.Format(Strings.Locations_OpenUntil, wednesday.AddHours(17)), Week(nineToFive).GetOpenStatusText(wednesday.AddHours(10)));
			// At 08:00, before opening, it names today's opening at 09:00.
			Assert.Equal(string.Format(Strings.Locations_OpensTodayAt, wednesday.AddHours(9)), Week(nineToFive).GetOpenStatusText(wednesday.AddHours(8)));
			// At 18:00, after closing, with Thursday also 09:00 to 17:00, it names tomorrow at
			// 09:00: 24 + 9 = 33 hours after Wednesday midnight.
			Assert.Equal(string.Format(Strings.Locations_OpensTomorrowAt, wednesday.AddHours(33)), Week(nineToFive, nineToFive).GetOpenStatusText(wednesday.AddHours(18)));
			// With Wednesday and Thursday closed, the next opening is Friday 09:00, 48 + 9 = 57
			// hours on, and the text names the weekday.
			Assert.Equal(string.Format(Strings.Locations_OpensOnDayAt, DayOfWeek.Friday, wednesday.AddHours(57)), Week(closed, closed, nineToFive).GetOpenStatusText(wednesday.AddHours(18)));
			// A week with no open day at all gives the plain closed text.
			Assert.Equal(Strings.Locations_Closed, Week(closed).GetOpenStatusText(wednesday.AddHours(12)));

			// Tuesday 18:00 to Wednesday 02:00 is still open at 01:00 on Wednesday.
			var lateHours = Week(closed);
			// A Close earlier than Open marks hours that run past midnight into the next day.
			lateHours.Tuesday = new BusinessDay { Open = TimeSpan.FromHours(18), Close = TimeSpan.FromHours(2) };
			// Wednesday itself is closed, so the open text at 01:00 can only come from Tuesday's
			// hours, which end at Wednesday 02:00.
			Assert.Equal(string.Format(Strings.Locations_OpenUntil, wednesday.AddHours(2)), lateHours.GetOpenStatusText(wednesday.AddHours(1)));
		}
	}
}
