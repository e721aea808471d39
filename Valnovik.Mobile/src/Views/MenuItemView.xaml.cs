/*
 * A menu row grid with bindable one-way Image and Text properties, an untyped Data payload, and a
 * Tapped event re-raised from its tap handler.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Valnovik.Mobile.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class MenuItemView : Grid
	{
		public static readonly BindableProperty ImageProperty =
			BindableProperty.Create("Image", typeof (ImageSource), typeof (MenuItemView), default(ImageSource),
				BindingMode.OneWay);

		public ImageSource Image
		{
			get { return (ImageSource) GetValue(ImageProperty); }
			set { SetValue(ImageProperty, value); }
		}

		public static readonly BindableProperty TextProperty =
			BindableProperty.Create("Text", typeof (string), typeof (MenuItemView), default(string),
				BindingMode.OneWay);

		public string Text
		{
			get { return (string) GetValue(TextProperty); }
			set { SetValue(TextProperty, value); }
		}

		public object Data { get; set; }

		public event EventHandler Tapped;

		public MenuItemView()
		{
			InitializeComponent();
			// Binding to itself lets the XAML bind straight to Image and Text; an outside
			// BindingContext would replace this.
			BindingContext = this;
		}

		void OnTapped(object sender, EventArgs e)
		{
			// The incoming sender is passed on rather than this view, so subscribers receive
			// whatever raised the tap.
			Tapped?.Invoke(sender, e);
		}
	}
}
