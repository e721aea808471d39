/*
 * A page shown inside the dimmed DialogPopupPage frame. Its caller builds and hands in the view
 * model, and the directions button calls GetDirections on that view model.
 */
using System;
using Valnovik.Mobile.ViewModels;
using Xamarin.Forms.Xaml;

namespace Valnovik.Mobile.Pages
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class LocationDetailPage : DialogPopupPage
	{
		readonly LocationDetailViewModel _viewModel;

		public LocationDetailPage(LocationDetailViewModel viewModel)
		{
			InitializeComponent();
			// Address, OpenStatus, Hours and HasLocation bind to this view model.
			BindingContext = _viewModel = viewModel;
		}

		void OnGetDirectionsClicked(object sender, EventArgs e)
		{
			_viewModel.GetDirections();
		}
	}
}
