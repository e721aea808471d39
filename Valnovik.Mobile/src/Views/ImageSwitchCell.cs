/*
 * A list cell that lays out an image, a text label and a switch in one row, each bound back to the
 * cell's own bindable properties, so callers set Source, Text and On on the cell rather than on
 * the child views. On is two-way: the switch writes it when flipped, code that sets it moves the
 * switch, and either way its change callback raises Toggled with the new state.
 */
using System;
using Xamarin.Forms;

namespace Valnovik.Mobile.Views
{
	/// <summary>
	/// A switch cell with an image before its text. Toggled is raised whenever On changes, whether
	/// the user flipped the switch or code set On.
	/// </summary>
	public class ImageSwitchCell : ViewCell
	{
		public static readonly BindableProperty SourceProperty =
			BindableProperty.Create(nameof(Source), typeof(ImageSource), typeof(ImageSwitchCell), default(ImageSource));

		public ImageSource Source
		{
			get { return (ImageSource)GetValue(SourceProperty); }
			set { SetValue(SourceProperty, value); }
		}

		public static readonly BindableProperty TextProperty =
			BindableProperty.Create(nameof(Text), typeof(string), typeof(ImageSwitchCell), default(string));

		public string Text
		{
			get { return (string)GetValue(TextProperty); }
			set { SetValue(TextProperty, value); }
		}

		public static readonly BindableProperty OnProperty =
			BindableProperty.Create(nameof(On), typeof(bool), typeof(ImageSwitchCell), false, BindingMode.TwoWay,
				propertyChanged: (bindable, oldValue, newValue) =>
				{
					var cell = (ImageSwitchCell)bindable;
					// The sender is the cell, not the inner Switch, and the argument carries the
					// value On now holds.
					cell.Toggled?.Invoke(cell, new ToggledEventArgs((bool)newValue));
				});

		public bool On
		{
			get { return (bool)GetValue(OnProperty); }
			set { SetValue(OnProperty, value); }
		}

		public event EventHandler<ToggledEventArgs> Toggled;

		public ImageSwitchCell()
		{
			// The fixed 30 by 30 box keeps rows aligned, and AspectFit scales the picture inside
			// it without cropping.
			var image = new Image { WidthRequest = 30, HeightRequest = 30, Aspect = Aspect.AspectFit, VerticalOptions = LayoutOptions.Center };
			image.SetBinding(Image.SourceProperty, new Binding(nameof(Source), source: this));

			// The label takes the width left over and cuts long text at its end, so the switch
			// stays on screen.
			var label = new Label { VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.FillAndExpand, LineBreakMode = LineBreakMode.TailTruncation };
			label.SetBinding(Label.TextProperty, new Binding(nameof(Text), source: this));

			var toggle = new Switch { VerticalOptions = LayoutOptions.Center };
			// Two-way, so flipping the switch writes On, which runs the OnProperty callback and so
			// raises Toggled.
			toggle.SetBinding(Switch.IsToggledProperty, new Binding(nameof(On), BindingMode.TwoWay, source: this));
			// The switch follows the cell's IsEnabled, so a disabled cell cannot be flipped; the
			// image and label are not dimmed.
			toggle.SetBinding(VisualElement.IsEnabledProperty, new Binding(nameof(IsEnabled), source: this));

			View = new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				Padding = new Thickness(15, 5),
				Spacing = 10,
				Children = { image, label, toggle }
			};
		}
	}
}
