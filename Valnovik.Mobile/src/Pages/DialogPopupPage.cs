using System;
using Valnovik.Mobile.PlatformServices;
using Valnovik.Mobile.Resources;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;

namespace Valnovik.Mobile.Pages
{
	/// <summary>
	/// A popup page showing DialogView centred over a dimmed background, with a close button under
	/// it. Tapping the background or the button dismisses the popup through IPopup.
	/// </summary>
	public class DialogPopupPage : ContentPage
	{
		public static readonly BindableProperty DialogViewProperty =
			BindableProperty.Create(nameof(DialogView), typeof(View), typeof(DialogPopupPage), null,
				propertyChanged: (bindable, oldValue, newValue) => ((DialogPopupPage)bindable).OnDialogViewChanged((View)oldValue, (View)newValue));

		public View DialogView
		{
			get { return (View)GetValue(DialogViewProperty); }
			set { SetValue(DialogViewProperty, value); }
		}

		readonly StackLayout _dialog;
		bool _dismissing;

		public DialogPopupPage()
		{
			// The page itself is see-through; the dimmed layer is drawn by the background view.
			BackgroundColor = Color.Transparent;
			On<iOS>().SetModalPresentationStyle(UIModalPresentationStyle.OverFullScreen);

			var background = new BoxView { Color = Color.FromRgba(0, 0, 0, 0.5) };
			var backgroundTap = new TapGestureRecognizer();
			backgroundTap.Tapped += OnCloseClicked;
			background.GestureRecognizers.Add(backgroundTap);

			var closeButton = new Button { Text = Strings.Common_Close };
			closeButton.Clicked += OnCloseClicked;

			_dialog = new StackLayout
			{
				Spacing = 0,
				Margin = new Thickness(30),
				VerticalOptions = LayoutOptions.Center,
				BackgroundColor = Color.White,
				Children = { closeButton }
			};

			Content = new Grid { Children = { background, _dialog } };
		}

		void OnDialogViewChanged(View oldView, View newView)
		{
			if (oldView != null)
				_dialog.Children.Remove(oldView);
			if (newView != null)
				_dialog.Children.Insert(0, newView);
		}

		async void OnCloseClicked(object sender, EventArgs e)
		{
			// A second tap while the popup is closing would dismiss whatever is under it.
			if (_dismissing)
				return;

			_dismissing = true;
			await DependencyService.Get<IPopup>().DismissAsync();
		}
	}
}
