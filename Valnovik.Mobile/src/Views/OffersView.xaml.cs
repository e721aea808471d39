/*
 * Shows a membership's offers by binding to a container-resolved view model and rebuilding
 * OffersList with one OfferItemView per offer at construction and after every change to Offers.
 */
using System.Collections.Specialized;
using System.Diagnostics.CodeAnalysis;

using Xamarin.Forms.Xaml;

using WhiteLabel.Shared.DTOs;
using Valnovik.Mobile.ViewModels;

namespace Valnovik.Mobile.Views
{
    public partial class OffersView : MembershipDetailChildView<OffersViewModel>
    {
        public OffersView(MembershipData membership) : base()
        {
            InitializeComponent();

            ViewModel = DependencyContainer.Get<OffersViewModel>(new { membership });

            ViewModel.Offers.CollectionChanged += OnOffersChanged;

            BindingContext = ViewModel;

            UpdateOffers();
        }

        private void OnOffersChanged(object sender,
            NotifyCollectionChangedEventArgs e)
        {
            // Queues the rebuild on the UI thread, since collection changes may be raised from
            // another thread.
            Xamarin.Forms.Device.BeginInvokeOnMainThread(UpdateOffers);
        }

        private void UpdateOffers()
        {
            // Clearing first makes each rebuild mirror the whole collection rather than appending
            // duplicates.
            OffersList.Children.Clear();

            foreach (OfferItemViewModel offer in ViewModel.Offers)
            {
                OffersList.Children.Add(new OfferItemView(offer));
            }
        }
    }
}
