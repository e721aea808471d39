using System;
using Xamarin.Forms;

namespace Valnovik.Mobile.Views
{
	/// <summary>
	/// A date picker whose value can be empty: Birthdate stays null, and the field shows no text,
	/// until the user picks a date.
	/// </summary>
	public class BirthdatePicker : DatePicker
	{
		public static readonly BindableProperty BirthdateProperty =
			BindableProperty.Create(nameof(Birthdate), typeof(DateTime?), typeof(BirthdatePicker), null,
				BindingMode.TwoWay, propertyChanged: OnBirthdateChanged);

		public DateTime? Birthdate
		{
			get { return (DateTime?)GetValue(BirthdateProperty); }
			set { SetValue(BirthdateProperty, value); }
		}

		readonly string _format;

		public BirthdatePicker()
		{
			_format = Format;
			// Nobody signs up on the day they are born, so today (the initial Date) is never a
			// real pick and DateSelected fires for any date the user chooses.
			MaximumDate = DateTime.Today;
			Format = " ";
			DateSelected += (sender, e) => Birthdate = e.NewDate;
		}

		static void OnBirthdateChanged(BindableObject bindable, object oldValue, object newValue)
		{
			var picker = (BirthdatePicker)bindable;
			var date = (DateTime?)newValue;
			if (date.HasValue)
				picker.Date = date.Value.Date;
			// A blank format keeps the field empty while there is no date.
			picker.Format = date.HasValue ? picker._format : " ";
		}
	}
}
