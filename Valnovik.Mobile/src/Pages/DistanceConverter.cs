using System;
using System.Globalization;
using Xamarin.Forms;

namespace Valnovik.Mobile.Pages
{
	/// <summary>
	/// Turns a distance in meters into miles text with one decimal, such as "0.3 mi"; no distance
	/// gives empty text.
	/// </summary>
	public class DistanceConverter : IValueConverter
	{
		const double MetersPerMile = 1609.344;

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value == null)
				return string.Empty;

			var miles = System.Convert.ToDouble(value, culture) / MetersPerMile;
			return string.Format(culture, "{0:0.0} mi", miles);
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
