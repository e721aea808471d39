/*
 * Leaderboard state for one merchant. It keeps no local data, so each load fetches the leaderboard
 * from the client, wraps each entry, replaces Data and recomputes IsEmpty. UserId is read from
 * settings on each access.
 */
using System.Linq;
using System.Threading.Tasks;
using Valnovik.Mobile.Components;
using Valnovik.Mobile.Net;
using Valnovik.Mobile.Settings;

namespace Valnovik.Mobile.ViewModels
{
    public class RewardsLeaderboardViewModel : RemoteViewModel
    {
        private readonly IApiClient _client;
        private readonly IAppSettings _settings;

        private readonly int _merchantId;

        public int UserId => _settings.UserId;

        public ObservableCollectionEx<RewardsLeaderboardItemViewModel> Data { get; }

        public RewardsLeaderboardViewModel(IViewModelHandler handler, IApiClient client, IAppSettings settings, int merchantId) : base(handler)
        {
            _client = client;
            // This view model is passed to the client before any request is made.
            _client.SetCancellationTokenSource(this);

            _settings = settings;

            _merchantId = merchantId;
            
            Data = new ObservableCollectionEx<RewardsLeaderboardItemViewModel>();

            // Starts true because Data is empty until the first remote load completes, and the
            // local load leaves it unchanged.
            IsEmpty = true;
        }

        protected override Task LoadLocalAsync()
        {
            // Nothing is stored locally, so the local step of InitializeAsync finishes at once and
            // IsEmpty is still true when its busy scope starts.
            return Task.CompletedTask;
        }

        protected override async Task LoadRemoteAsync()
        {
            var items = await _client.GetRewardsLeaderboardAsync(_merchantId);

            // ToList builds every item view model before Data is replaced.
            var viewModelItems = items.Select(m => new RewardsLeaderboardItemViewModel(m)).ToList();

            Data.Replace(viewModelItems);

            // An empty response from the server sets IsEmpty back to true.
            IsEmpty = !Data.Any();
        }
    }
}
