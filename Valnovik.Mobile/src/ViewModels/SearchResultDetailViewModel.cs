/*
 * Shows a merchant found by a search: its name, about text and locations, fetched by merchant Id
 * during the remote load. AddCommand lets the user join the merchant. Name, AboutText and
 * Locations stay empty until LoadRemoteAsync finishes, and the Locations update is posted to the
 * UI thread.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Valnovik.Mobile.Components;
using Valnovik.Mobile.Helpers;
using Valnovik.Mobile.Net;
using Valnovik.Mobile.Services;
using WhiteLabel.Shared.DTOs;
using Xamarin.Forms;

namespace Valnovik.Mobile.ViewModels
{
    /// <summary>
    /// A merchant found by a search, shown before the user joins it.
    /// </summary>
    public class SearchResultDetailViewModel : RemoteViewModel
    {
        public static readonly BindableProperty NameProperty =
            BindableProperty.Create(nameof(Name), typeof (string), typeof (SearchResultDetailViewModel));

        public static readonly BindableProperty AboutTextProperty =
            BindableProperty.Create(nameof(AboutText), typeof (string), typeof (SearchResultDetailViewModel));

        private readonly IApiClient _apiClient;
        private readonly IMembershipService _membershipService;
        /// <summary>
        /// The single key for both the details request and the join request, fixed at construction.
        /// </summary>
        private readonly int _merchantId;

        public string Name
        {
            get { return (string) GetValue(NameProperty); }
            set { SetValue(NameProperty, value); }
        }

        public string AboutText
        {
            get { return (string) GetValue(AboutTextProperty); }
            set { SetValue(AboutTextProperty, value); }
        }

        public ObservableCollectionEx<Location> Locations { get; }

        public ICommand AddCommand { get; }

        public SearchResultDetailViewModel(IViewModelHandler handler, IApiClient apiClient,
            IMembershipService membershipService, int merchantId)
            : base(handler)
        {
            _apiClient = apiClient;
            _membershipService = membershipService;
            _merchantId = merchantId;

            _apiClient.SetCancellationTokenSource(this);

            Locations = new ObservableCollectionEx<Location>();
            // Wraps AddAsync so the view can bind a button to joining; whoever executes the
            // command does not await the join.
            AddCommand = new Command(async () => await AddAsync());
        }

        protected override Task LoadLocalAsync()
        {
            return Task.CompletedTask;
        }

        protected override async Task LoadRemoteAsync()
        {
            var details = await _apiClient.GetMerchantDetailsAsync(_merchantId);

            Name = details.Name;
            AboutText = details.About;

            // One Replace raises one change, so the page rebuilds its pins once, on the UI thread.
            var locations = details.Locations ?? new List<Location>();
            // A merchant with no locations yields an empty list, which clears any pins shown
            // before.
            Device.BeginInvokeOnMainThread(() => Locations.Replace(locations));
        }

        private async Task AddAsync()
        {
            // The scope is disposed when the using block exits, after the join has finished either
            // way.
            using (new BusyScope(this))
            {
                await Run.SafelyAsync(() => _membershipService.AddMembershipAsync(_merchantId));
            }
        }
    }
}
