using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Valnovik.Mobile.Components;
using Valnovik.Mobile.Data;
using Valnovik.Mobile.Helpers;
using Valnovik.Mobile.Net;
using Valnovik.Mobile.Services;
using WhiteLabel.Shared.DTOs;
using Xamarin.Forms;

namespace Valnovik.Mobile.ViewModels
{
    /// <summary>
    /// Merchant search around the user's location; subclasses decide which API search runs.
    /// </summary>
    public abstract class SearchViewModel : RemoteViewModel
    {
        public static readonly BindableProperty SearchTextProperty =
            BindableProperty.Create(
                nameof(SearchText),
                typeof (string),
                typeof (SearchViewModel),
                string.Empty,
                BindingMode.TwoWay);

        protected readonly IApiClient _apiClient;
        private readonly IUserLocationProvider _locationProvider;

        public string SearchText
        {
            get { return (string) GetValue(SearchTextProperty); }
            set { SetValue(SearchTextProperty, value); }
        }

        public ObservableCollectionEx<MerchantSearchResult> Results { get; }

        public ICommand SearchCommand { get; }

        protected SearchViewModel(IViewModelHandler handler, IMembershipRepository membershipRepo,
            IMembershipService membershipService, IApiClient apiClient, IUserLocationProvider locationProvider)
            : base(handler)
        {
            _apiClient = apiClient;
            _locationProvider = locationProvider;

            // Registers this view model with the API client so its requests can be cancelled.
            _apiClient.SetCancellationTokenSource(this);

            Results = new ObservableCollectionEx<MerchantSearchResult>();
            SearchCommand = new Command(async () => await SearchAsync());
        }

        /// <summary>
        /// Failures, such as an unknown location for a nearby search, are shown in one alert.
        /// </summary>
        public async Task SearchAsync()
        {
            using (new BusyScope(this))
            {
                await Run.SafelyAsync(SearchCoreAsync);
            }
        }

        /// <summary>
        /// The location is null when the user's position is unknown.
        /// </summary>
        public abstract Task<List<MerchantSearchResult>> GetSearchResultsAsync(UserLocation location);

        protected override Task LoadLocalAsync()
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Searches without its own Run wrapper: the refresh path already wraps this call, so a
        /// failure shows a single alert.
        /// </summary>
        protected override Task LoadRemoteAsync()
        {
            return SearchCoreAsync();
        }

        private async Task SearchCoreAsync()
        {
            var location = await _locationProvider.GetUserLocationAsync();
            var results = await GetSearchResultsAsync(location) ?? new List<MerchantSearchResult>();

            // The refresh path runs on a worker thread, and the list is bound to the view.
            Device.BeginInvokeOnMainThread(() =>
            {
                Results.Replace(results);
                IsEmpty = !results.Any();
            });
        }
    }
}
