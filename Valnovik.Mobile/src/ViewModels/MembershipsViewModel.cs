/*
 * Keeps the membership list in step with three sources: the local repository, a full server fetch
 * that is written to the repository, and messages from other parts of the app. Both loads end in
 * SetData, which sorts by the user's chosen option, wraps each record in a MembershipItemViewModel
 * and swaps the whole list on the main thread. The message handlers reload locally after an add or
 * a settings change, remove a canceled item by id, replace an updated item in place, and run the
 * refresh command on request. A collection-change handler recomputes IsEmpty after each change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.Specialized;
using System.Threading.Tasks;
using Valnovik.Mobile.Components;
using Valnovik.Mobile.Data;
using Valnovik.Mobile.Net;
using Valnovik.Mobile.Services;
using Valnovik.Mobile.Settings;
using Valnovik.Mobile.Types;
using WhiteLabel.Shared.DTOs;
using Xamarin.Forms;

namespace Valnovik.Mobile.ViewModels
{
    public class MembershipsViewModel : RemoteViewModel
    {
        private readonly IMembershipRepository _repository;
        private readonly IApiClient _apiClient;
        private readonly IAppSettings _settings;

        public ObservableCollectionEx<MembershipItemViewModel> Memberships { get; set; }

        public MembershipsViewModel(IViewModelHandler handler, IMembershipRepository repository, IApiClient apiClient,
            IAppSettings settings) 
            : base(handler)
        {
            _repository = repository;
            _apiClient = apiClient;
            _settings = settings;

            this.Memberships = new ObservableCollectionEx<MembershipItemViewModel>();
            Memberships.CollectionChanged += OnMembershipsChanged;

            // Subscriptions use this instance as subscriber, and the handlers that touch
            // Memberships marshal their work to the main thread.
            MessagingCenter.Subscribe<IMembershipService, MembershipData>(this, Messaging.MembershipAdded, OnMembershipAdded);
            MessagingCenter.Subscribe<IMembershipService, int>(this, Messaging.MembershipCanceled, OnMembershipCanceled);
            MessagingCenter.Subscribe<MembershipDetailViewModel, MembershipData>(this, Messaging.MembershipUpdated, OnMembershipUpdated);
            MessagingCenter.Subscribe<App>(this, Messaging.RefreshRequested, OnRefreshRequested);
            MessagingCenter.Subscribe<App>(this, Messaging.SettingsChanged, OnSettingsChanged);
        }

        protected override async Task LoadLocalAsync()
        {
            await _repository.InitializeAsync();
            var memberships = await _repository.GetMembershipsAsync();

            SetData(memberships);
        }

        protected override async Task LoadRemoteAsync()
        {
            var memberships = await _apiClient.GetAllMembershipDataAsync();
            // The server list is stored before it is shown, so a later local load reads the same
            // data.
            await _repository.SetMembershipsAsync(memberships);

            SetData(memberships);
        }

        private void SetData(List<MembershipData> memberships)
        {
            IOrderedEnumerable<MembershipData> sorted;
            // Example with MostVisited: B with 5 visits, A with 5 and C with 2 sort to A, B, C,
            // because visits sort descending and the name breaks the 5–5 tie. Any option outside
            // the three cases throws ArgumentOutOfRangeException.
            switch (_settings.SortByOption)
            {
                case SortByOption.Alphabetically:
                    sorted = memberships.OrderBy(m => m.MerchantName);
                    break;
                case SortByOption.MostVisited:
                    sorted = memberships.OrderByDescending(m => m.TotalVisits).ThenBy(m => m.MerchantName);
                    break;
                case SortByOption.LastVisited:
                    sorted = memberships.OrderByDescending(m => m.LastVisited).ThenBy(m => m.MerchantName);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            // ToList runs the sort and builds every item here, before dispatch, so the main thread
            // only swaps in a finished list.
            var viewModels = sorted.Select(m => new MembershipItemViewModel(m, _settings)).ToList();

            Device.BeginInvokeOnMainThread(() =>
            {
                Memberships.Replace(viewModels);
            });
        }

        private void OnMembershipAdded(IMembershipService sender, MembershipData membership)
        {
            // Reloads from the local repository instead of inserting the single record, so the new
            // membership lands in its sorted place. The task is not awaited.
            Task.Run(async () => await LoadLocalAsync());
        }

        private void OnMembershipCanceled(IMembershipService sender, int merchantId)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                var membership = Memberships.FirstOrDefault(m => m.Id == merchantId);
                if (membership != null)
                    Memberships.Remove(membership);
            });
        }

        private void OnMembershipUpdated(MembershipDetailViewModel sender, MembershipData membership)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                var viewModel = new MembershipItemViewModel(membership, _settings);
                // IndexOf compares the fresh wrapper with the existing items using
                // MembershipItemViewModel equality. With no match the update is ignored. Removing
                // and inserting at the same index keeps the item's position.
                var existingIndex = Memberships.IndexOf(viewModel);
                if (existingIndex >= 0)
                {
                    Memberships.RemoveAt(existingIndex);
                    Memberships.Insert(existingIndex, viewModel);
                }
            });
        }

        private void OnMembershipsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            IsEmpty = !Memberships.Any();
        }

        private void OnRefreshRequested(App sender)
        {
            RefreshCommand.Execute(null);
        }

        private async void OnSettingsChanged(App sender)
        {
            // Reloads local data so the new sort option takes effect.
            await Run.SafelyAndSilentlyAsync(LoadLocalAsync);
        }
    }
}
