/*
 * Shows one membership that the caller already holds, and can refresh it from the server or cancel
 * it. The membership data arrives through the constructor, so the local load has nothing to read.
 * A remote load fetches fresh data by merchant id, saves it in the membership repository and
 * broadcasts it as MembershipUpdated, which MembershipsViewModel uses to swap in the matching list
 * item. Cancelling goes through the membership service inside a BusyScope.
 */
using System.Threading.Tasks;
using Valnovik.Mobile.Data;
using Valnovik.Mobile.Helpers;
using Valnovik.Mobile.Net;
using Valnovik.Mobile.Services;
using WhiteLabel.Shared.DTOs;
using Xamarin.Forms;

namespace Valnovik.Mobile.ViewModels
{
    public class MembershipDetailViewModel : RemoteViewModel
    {
        /// <summary>
        /// When false, remote loads are skipped unless a user refresh is in progress.
        /// </summary>
        private readonly bool _refreshRemote;
        private readonly IMembershipRepository _repo;
        private readonly IApiClient _apiClient;
        private readonly IMembershipService _membershipService;

        public string LogoUrl
        {
            get => (string)GetValue(LogoUrlProperty);
            set => SetValue(LogoUrlProperty, value);
        }

        public MembershipData Membership { get; private set; }

        public static readonly BindableProperty LogoUrlProperty =
            BindableProperty.Create(nameof(LogoUrl), typeof (string), typeof (MembershipDetailViewModel), null,
                BindingMode.TwoWay);

        public MembershipDetailViewModel(IViewModelHandler handler, IMembershipRepository repo, IApiClient apiClient,
            IMembershipService membershipService, MembershipData membership, bool refreshRemote)
            : base(handler)
        {
            _repo = repo;
            _apiClient = apiClient;
            _membershipService = membershipService;
            Membership = membership;
            _refreshRemote = refreshRemote;

            // The constructor reads MerchantLogoUrls at once, so the membership and its logo set
            // must not be null. A null medium logo falls back to the default place image.
            LogoUrl = Membership.MerchantLogoUrls.Medium ?? Images.PlaceDefault;
        }

        protected override Task LoadLocalAsync()
        {
            return Task.CompletedTask;
        }

        protected override async Task LoadRemoteAsync()
        {
            if ((!_refreshRemote) && (!IsRefreshing))
                return;

            Membership = await _apiClient.GetMembershipDataAsync(Membership.MerchantId);
            await _repo.UpdateMembershipAsync(Membership);
            MessagingCenter.Send(this, Messaging.MembershipUpdated, Membership);
        }

        public async Task CancelMembershipAsync()
        {
            using (new BusyScope(this, true, false))
                await Run.SafelyAsync(CancelMembershipInternalAsync);
        }

        private async Task CancelMembershipInternalAsync()
        {
            await _membershipService.CancelMembershipAsync(Membership.MerchantId);
        }
    }
}
