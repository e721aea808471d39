/*
 * Turns a week of opening hours into a localized status line: open until, opens today, opens
 * tomorrow, opens on a weekday, or closed. Weekly hours are laid onto real dates around the
 * current moment, and the earliest span that has not yet closed decides the text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WhiteLabel.Shared.Models;

namespace Valnovik.Mobile.Extensions
{
	public static class BusinessHoursExtensions
	{
		private class CalendarBusinessDay
		{
			public DateTime Open { get; }
			public DateTime Close { get; }

			public CalendarBusinessDay(DateTime open, DateTime close)
			{
				Open = open;
				Close = close;
			}
		}

		public static string GetOpenStatusText(this BusinessHours businessHours, DateTime currentDate)
		{
			var calendarBusinessDays = GetCalendarBusinessDays(businessHours.ToList(), currentDate);
			// Spans are in date order, so the first one not yet closed is either the current
			// opening or the next one.
			var nextCalendarBusinessDay = calendarBusinessDays.FirstOrDefault(m => m.Close >= currentDate);

			if (nextCalendarBusinessDay == null)
			{
				return Resources.Strings.Locations_Closed;
			}

			var localOpenTime = nextCalendarBusinessDay.Open;
			var localCloseTime = nextCalendarBusinessDay.Close;

			if (localOpenTime <= currentDate)
			{
				return string.Format(Resources.Strings.Locations_OpenUntil, localCloseTime);
			}

			if (localOpenTime.Date == currentDate.Date)
			{
				return string.Format(Resources.Strings.Locations_OpensTodayAt, localOpenTime);
			}

			if (localOpenTime.Date == currentDate.Date.AddDays(1))
			{
				return string.Format(Resources.Strings.Locations_OpensTomorrowAt, localOpenTime);
			}

			return string.Format(Resources.Strings.Locations_OpensOnDayAt, localOpenTime.DayOfWeek, localOpenTime);
		}

		public static List<BusinessDay> ToList(this BusinessHours hours)
		{
			// The order must match DayOfWeek (Sunday = 0) because GetCalendarBusinessDays indexes
			// this list by it.
			return new List<BusinessDay> { hours.Sunday, hours.Monday, hours.Tuesday, hours.Wednesday, hours.Thursday, hours.Friday, hours.Saturday };
		}

		private static List<CalendarBusinessDay> GetCalendarBusinessDays(List<BusinessDay> days, DateTime currentDate)
		{
			var calendarBusinessDays = new List<CalendarBusinessDay>();

			// Need to check for open times starting from 1 day before today (since closing hours might go past midnight)
			var datesToCheck = Enumerable.Range(-1, 8).Select(i => currentDate.Date.AddDays(i));

			foreach (var date in datesToCheck)
			{
				var day = days[(int)date.DayOfWeek];

				// A null day, or a day missing either time, counts as closed on that date.
				if (day?.Open != null && day.Close != null)
				{
					var open = date.Add(day.Open.Value);
					var close = date.Add(day.Close.Value);

					// A time range which goes past midnight
					if (day.Close < day.Open)
					{
						// Example: Friday 22:00–02:00 gives Fri 22:00 to Sat 02:00, so at Sat
						// 01:00 the Friday entry still reports open until 02:00.
						close = close.AddDays(1);
					}

					calendarBusinessDays.Add(new CalendarBusinessDay(open, close));
				}
			}

			return calendarBusinessDays;
		}
	}
}
