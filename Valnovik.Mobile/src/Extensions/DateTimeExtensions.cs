/*
 * Helpers for time-zone conversion, same-day checks, and localized relative-day and short-time
 * text.
 */
using System;
using Humanizer;

namespace Valnovik.Mobile.Extensions
{
	public static class DateTimeExtensions
	{
		public static DateTime ToLocalTime(this DateTime date)
		{
			return TimeZoneInfo.ConvertTime(date, TimeZoneInfo.Local);
		}

		public static bool IsSameDay(this DateTime date, DateTime otherDate)
		{
			return date.Date == otherDate.Date;
		}

		public static string CustomHumanize(this DateTime date, DateTime otherDate)
		{
			// Times of day are dropped before comparing.
			var timeSpan = (date.Date - otherDate.Date);

			if (Math.Abs(timeSpan.Days) <= 1)
			{
				switch (timeSpan.Days)
				{
					case -1:
						return Resources.Strings.TimeSpan_Yesterday;
					case 0:
						return Resources.Strings.TimeSpan_Today;
					case 1:
						return Resources.Strings.TimeSpan_Tomorrow;
				}
			}

			if (timeSpan.Days < 0)
			{
				// Wider gaps use Humanizer with one unit of precision; for example, ten days back
				// gives the humanized span followed by the "ago" string.
				return $"{timeSpan.Humanize(1)} {Resources.Strings.TimeSpan_Ago}";
			}

			return $"{Resources.Strings.TimeSpan_In} {timeSpan.Humanize(1)}";
		}

		public static string ToTimeString(this TimeSpan time)
		{
			// Anchors the span at today's midnight so the short time pattern "t" can format it in
			// the resource culture.
			var timeAsDateTime = DateTime.Today.Add(time);
			return timeAsDateTime.ToString("t", Resources.Strings.Culture);
		}
	}
}
