/*
 * Code-behind for a merchant detail page. It gets a view model for the merchant id, binds it, and
 * mirrors the view model's Locations onto map pins whenever that collection changes. While the
 * page is visible it listens for a membership-added message and pops itself from navigation when
 * one arrives.
 */
using System.Collections.Specialized;
using Valnovik.Mobile.Services;
using Valnovik.Mobile.ViewModels;
using Valnovik.Mobile.Extensions;
using WhiteLabel.Shared.DTOs;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xamarin.Forms.Xaml;

namespace Valnovik.Mobile.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SearchResultDetailPage
    {
        private readonly SearchResultDetailViewModel _viewModel;

        public SearchResultDetailPage(int merchantId)
        {
            InitializeComponent();

            _viewModel = DependencyContainer.Get<SearchResultDetailViewModel>(new { handler = new PageViewModelHandler(this), merchantId });
            // Subscribed before InitializeAsync runs in OnAppearing, so locations loaded there
            // produce pins.
            _viewModel.Locations.CollectionChanged += OnLocationsChanged;

            BindingContext = _viewModel;

            Map.MoveToDefaultRegion();
        }

        ~SearchResultDetailPage()
        {
            DependencyContainer.Release(_viewModel);
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // Paired with the unsubscribe in OnDisappearing, so a hidden page does not navigate.
            MessagingCenter.Subscribe<IMembershipService, MembershipData>(this, Messaging.MembershipAdded, OnMembershipAdded);
            await _viewModel.InitializeAsync();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            MessagingCenter.Unsubscribe<IMembershipService, MembershipData>(this, Messaging.MembershipAdded);
        }

        private void OnLocationsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Pins are rebuilt from the whole collection on every change, whatever the change
            // kind.
            Map.Pins.Clear();
            foreach (var location in _viewModel.Locations)
            {
                // Locations missing either coordinate get no pin.
                if (location.Latitude != null && location.Longitude != null)
                {
                    Map.Pins.Add(new Pin
                    {
                        Position = new Position(location.Latitude.Value, location.Longitude.Value),
                        Label = location.Address
                    });
                }
            }

            // Runs after all pins are added so the zoom covers every one.
            Map.ZoomToFitPins();
        }

        private void OnMembershipAdded(IMembershipService sender, MembershipData membership)
        {
            Navigation.PopAsync();
        }
    }
}
