// Stand-in for the Refractored.XamForms.PullToRefresh package (not served by any registry here):
// the layout and its bindable state. A pull is the platform's gesture, so it is made by calling
// RefreshCommand, as the renderer would.
using System.Windows.Input;
using Xamarin.Forms;

namespace Refractored.XamForms.PullToRefresh
{
	public class PullToRefreshLayout : ContentView
	{
		public static readonly BindableProperty IsPullToRefreshEnabledProperty =
			BindableProperty.Create(nameof(IsPullToRefreshEnabled), typeof(bool), typeof(PullToRefreshLayout), true);

		public static readonly BindableProperty RefreshCommandProperty =
			BindableProperty.Create(nameof(RefreshCommand), typeof(ICommand), typeof(PullToRefreshLayout));

		public static readonly BindableProperty IsRefreshingProperty =
			BindableProperty.Create(nameof(IsRefreshing), typeof(bool), typeof(PullToRefreshLayout), false, BindingMode.TwoWay);

		public bool IsPullToRefreshEnabled
		{
			get => (bool)GetValue(IsPullToRefreshEnabledProperty);
			set => SetValue(IsPullToRefreshEnabledProperty, value);
		}

		public ICommand RefreshCommand
		{
			get => (ICommand)GetValue(RefreshCommandProperty);
			set => SetValue(RefreshCommandProperty, value);
		}

		public bool IsRefreshing
		{
			get => (bool)GetValue(IsRefreshingProperty);
			set => SetValue(IsRefreshingProperty, value);
		}
	}
}
