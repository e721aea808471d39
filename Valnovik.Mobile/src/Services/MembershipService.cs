/*
 * Each change calls the server first. Only after the server succeeds is the local repository
 * updated and a MessagingCenter message posted, so a server failure throws before anything changes
 * locally.
 */
using System.Threading.Tasks;
using Valnovik.Mobile.Data;
using Valnovik.Mobile.Net;
using WhiteLabel.Shared.DTOs;
using Xamarin.Forms;

namespace Valnovik.Mobile.Services
{
    /// <summary>
    /// Changes a membership on the server, then in the local store, then tells the pages.
    /// </summary>
    public class MembershipService : IMembershipService
    {
        private readonly IApiClient _apiClient;
        private readonly IMembershipRepository _repository;

        public MembershipService(IApiClient apiClient, IMembershipRepository repository)
        {
            _apiClient = apiClient;
            _repository = repository;
        }

        public async Task AddMembershipAsync(int merchantId)
        {
            var membership = await _apiClient.AddMembershipAsync(merchantId);

            await _repository.InitializeAsync();
            // Stores the membership object the server returned, rather than one built here.
            await _repository.AddMembership(membership);

            // Queued to the main thread so subscribers can update pages. This method returns
            // without waiting for them.
            Device.BeginInvokeOnMainThread(() =>
                MessagingCenter.Send<IMembershipService, MembershipData>(this, Messaging.MembershipAdded, membership));
        }

        public async Task CancelMembershipAsync(int merchantId)
        {
            await _apiClient.CancelMembershipAsync(merchantId);

            await _repository.InitializeAsync();
            await _repository.RemoveMembershipAsync(merchantId);

            // Only the merchant id is sent, because the membership is already gone from the
            // repository.
            Device.BeginInvokeOnMainThread(() =>
                MessagingCenter.Send<IMembershipService, int>(this, Messaging.MembershipCanceled, merchantId));
        }
    }
}
