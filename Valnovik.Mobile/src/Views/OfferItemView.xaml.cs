/*
 * Shows one offer as a grid bound to its view model, and on tap opens that offer's detail page in
 * a popup.
 */
using System;
using Valnovik.Mobile.Pages;
using Valnovik.Mobile.PlatformServices;
using Valnovik.Mobile.ViewModels;
using Xamarin.Forms;

namespace Valnovik.Mobile.Views
{
	public partial class OfferItemView : Grid
	{
	    private readonly OfferItemViewModel _viewModel;

		public OfferItemView(OfferItemViewModel viewModel)
		{
			InitializeComponent();
            BindingContext = _viewModel = viewModel;
		}

	    private async void OnTapped(object sender, EventArgs e)
	    {
            var viewModel = new OfferDetailViewModel(_viewModel.Offer);
	        var page = new OfferDetailPage(viewModel);

	        // GlobalInstance makes DependencyService return one shared IPopup instance instead of
	        // creating a new one for each tap.
	        await DependencyService.Get<IPopup>(DependencyFetchTarget.GlobalInstance).ShowPopupAsync(page);
	    }
	}
}
