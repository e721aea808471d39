using Valnovik.Mobile.Types;
using Xamarin.Forms;

namespace Valnovik.Mobile.Views
{
	/// <summary>
	/// Stacks its children in one cell and shows only the one at CurrentIndex. Children that
	/// implement IViewLifeCycle are told when they are shown and hidden.
	/// </summary>
	public class ViewSwitcher : Grid
	{
		public static readonly BindableProperty CurrentIndexProperty =
			BindableProperty.Create(nameof(CurrentIndex), typeof(int), typeof(ViewSwitcher), -1,
				propertyChanged: (bindable, oldValue, newValue) => ((ViewSwitcher)bindable).Switch((int)oldValue, (int)newValue));

		/// <summary>
		/// -1 (the default) shows nothing; an index beyond the children shows that child once it
		/// is added.
		/// </summary>
		public int CurrentIndex
		{
			get { return (int)GetValue(CurrentIndexProperty); }
			set { SetValue(CurrentIndexProperty, value); }
		}

		protected override void OnChildAdded(Element child)
		{
			base.OnChildAdded(child);

			var view = (View)child;
			view.IsVisible = Children.IndexOf(view) == CurrentIndex;
			if (view.IsVisible)
				(view as IViewLifeCycle)?.OnAppearing();
		}

		void Switch(int oldIndex, int newIndex)
		{
			if (oldIndex >= 0 && oldIndex < Children.Count)
			{
				Children[oldIndex].IsVisible = false;
				(Children[oldIndex] as IViewLifeCycle)?.OnDisappearing();
			}

			if (newIndex >= 0 && newIndex < Children.Count)
			{
				Children[newIndex].IsVisible = true;
				(Children[newIndex] as IViewLifeCycle)?.OnAppearing();
			}
		}
	}
}
