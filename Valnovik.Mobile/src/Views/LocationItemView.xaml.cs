/*
 * A grid cell bound to a location view model; tapping it builds a detail page from that model's
 * Location and shows it through the platform popup service from DependencyService.
 */
using System;
using Valnovik.Mobile.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Valnovik.Mobile.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class LocationItemView : Grid
	{
		readonly LocationItemViewModel _viewModel;

		public LocationItemView(LocationItemViewModel viewModel)
		{
			InitializeComponent();
			// The same view model serves as binding source and supplies the Location read on tap.
			BindingContext = _viewModel = viewModel;
		}

		void OnTapped(object sender, EventArgs e)
		{
			var page = new Pages.LocationDetailPage(new LocationDetailViewModel(_viewModel.Location));
			DependencyService.Get<PlatformServices.IPopup>().ShowPopupAsync(page);
		}
	}
}
