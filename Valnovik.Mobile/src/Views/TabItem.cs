/*
 * A tab-bar button that stacks an icon above a caption, both bound to the item's own Image and
 * Text properties. Setting IsSelected restyles the item through UpdateSelection, and a tap
 * anywhere on it raises Tapped; the tap handler does not change IsSelected itself, so whoever owns
 * the tabs must set it.
 */
using System;
using Xamarin.Forms;

namespace Valnovik.Mobile.Views
{
	/// <summary>
	/// One tab of a tab bar: an icon over a caption, dimmed while not selected.
	/// </summary>
	public class TabItem : StackLayout
	{
		public static readonly BindableProperty ImageProperty =
			BindableProperty.Create(nameof(Image), typeof(ImageSource), typeof(TabItem), default(ImageSource));

		public ImageSource Image
		{
			get { return (ImageSource)GetValue(ImageProperty); }
			set { SetValue(ImageProperty, value); }
		}

		public static readonly BindableProperty TextProperty =
			BindableProperty.Create(nameof(Text), typeof(string), typeof(TabItem), default(string));

		public string Text
		{
			get { return (string)GetValue(TextProperty); }
			set { SetValue(TextProperty, value); }
		}

		/// <summary>
		/// The callback runs only when the value changes, so the default false never reaches it;
		/// the constructor's own call to UpdateSelection covers that first state.
		/// </summary>
		public static readonly BindableProperty IsSelectedProperty =
			BindableProperty.Create(nameof(IsSelected), typeof(bool), typeof(TabItem), false,
				propertyChanged: (bindable, oldValue, newValue) => ((TabItem)bindable).UpdateSelection());

		public bool IsSelected
		{
			get { return (bool)GetValue(IsSelectedProperty); }
			set { SetValue(IsSelectedProperty, value); }
		}

		public event EventHandler Tapped;

		readonly Label _label;

		public TabItem()
		{
			Spacing = 5;
			Padding = new Thickness(0, 10);

			// The type is written in full because, inside this class, the simple name Image refers
			// to the Image property.
			var image = new Xamarin.Forms.Image { HeightRequest = 24, WidthRequest = 24, Aspect = Aspect.AspectFit, HorizontalOptions = LayoutOptions.Center };
			image.SetBinding(Xamarin.Forms.Image.SourceProperty, new Binding(nameof(Image), source: this));

			_label = new Label { FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)), HorizontalTextAlignment = TextAlignment.Center, LineBreakMode = LineBreakMode.NoWrap };
			_label.SetBinding(Label.TextProperty, new Binding(nameof(Text), source: this));

			Children.Add(image);
			Children.Add(_label);

			var tap = new TapGestureRecognizer();
			// Tapped is raised with this item as its sender, not the gesture recognizer.
			tap.Tapped += (sender, e) => Tapped?.Invoke(this, EventArgs.Empty);
			GestureRecognizers.Add(tap);

			UpdateSelection();
		}

		void UpdateSelection()
		{
			// Opacity on the whole stack dims the icon and the caption together, to 0.4 while
			// unselected.
			Opacity = IsSelected ? 1.0 : 0.4;
			_label.FontAttributes = IsSelected ? FontAttributes.Bold : FontAttributes.None;
		}
	}
}
