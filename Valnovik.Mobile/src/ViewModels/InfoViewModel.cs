using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Valnovik.Mobile.Components;
using Valnovik.Mobile.Net;
using Valnovik.Mobile.Services;
using WhiteLabel.Shared.DTOs;
using Xamarin.Forms;

namespace Valnovik.Mobile.ViewModels
{
    /// <summary>
    /// About text and locations of a membership's merchant, loaded from the server once.
    /// </summary>
    public sealed class InfoViewModel : MembershipDetailChildViewModel
    {
        public static readonly BindableProperty AboutTextProperty =
            BindableProperty.Create(nameof(AboutText), typeof (string), typeof (InfoViewModel));

        public static readonly BindableProperty IsBusyProperty =
            BindableProperty.Create(nameof(IsBusy), typeof (bool), typeof (InfoViewModel), false);

        private readonly IApiClient _apiClient;
        private readonly IUserLocationProvider _locationProvider;
        private bool _isLoaded;

        public string AboutText
        {
            get { return (string) GetValue(AboutTextProperty); }
            set { SetValue(AboutTextProperty, value); }
        }

        public bool IsBusy
        {
            get { return (bool) GetValue(IsBusyProperty); }
            set { SetValue(IsBusyProperty, value); }
        }

        public ObservableCollectionEx<LocationItemViewModel> Locations { get; }

        public InfoViewModel(MembershipData membership, IApiClient apiClient, IUserLocationProvider locationProvider)
            : base(membership)
        {
            _apiClient = apiClient;
            _locationProvider = locationProvider;

            Locations = new ObservableCollectionEx<LocationItemViewModel>();
        }

        /// <summary>
        /// Loads once; after a failure, which is shown in an alert, the next call tries again.
        /// </summary>
        public async Task InitializeAsync()
        {
            if (_isLoaded)
                return;

            // Set before the await so a call made while loading returns immediately.
            _isLoaded = true;

            IsBusy = true;
            try
            {
                _isLoaded = await Run.SafelyAsync(LoadAsync);
            }
            finally
            {
                IsBusy = false;
            }
        }

        protected override void OnMembershipUpdated(MembershipData membership)
        {
            // The merchant's details do not come with the membership, so there is nothing to
            // rebuild.
        }

        private async Task LoadAsync()
        {
            var detailsTask = _apiClient.GetMerchantDetailsAsync(Membership.MerchantId);

            // Distances are optional, so an unknown or failing location leaves it null.
            UserLocation userLocation = null;
            await Run.SafelyAndSilentlyAsync(async () => userLocation = await _locationProvider.GetUserLocationAsync());

            var details = await detailsTask;

            AboutText = details.About;

            var locations = (details.Locations ?? new List<Location>())
                .Select(m => new LocationItemViewModel(m, userLocation))
                .ToList();

            // One Replace raises one change; the view rebuilds its pins and rows on the UI thread.
            Device.BeginInvokeOnMainThread(() => Locations.Replace(locations));
        }
    }
}
