/*
 * Popup page that shows an offer's details through the given view model and records a metrics
 * event when it is built.
 */
using Valnovik.Mobile.Services;
using Valnovik.Mobile.ViewModels;
using Xamarin.Forms;

namespace Valnovik.Mobile.Pages
{
    public partial class OfferDetailPage : DialogPopupPage
    {
        public OfferDetailPage(OfferDetailViewModel viewModel)
        {
            InitializeComponent();
            BindingContext = viewModel;
            // Sent from the constructor, so it counts page creations, and a page instance shown
            // more than once reports only once.
            Metrics.ReportEvent("Offers: viewed details");
        }
    }
}
