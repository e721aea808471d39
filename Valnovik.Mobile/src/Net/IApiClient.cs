/*
 * Defines the app's network calls: phone registration, profile and push id, merchant search and
 * details, memberships, leaderboard, events, notifications and their settings, QR point claims and
 * referrals. Every call except setting the cancellation source is asynchronous.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Valnovik.Mobile.Types;
using WhiteLabel.Shared.DTOs;

namespace Valnovik.Mobile.Net
{
    public interface IApiClient
    {
        void SetCancellationTokenSource(ICancellationTokenSource source);
        Task<RegistrationResult> RegisterAsync(string countryCode, string phoneNumber, string verificationRequestId);
        Task SetProfileAsync(string firstName, string lastName, DateTime? birthday);
        Task SetPushIdAsync(string pushId);
        /// <summary>
        /// The search area is a radius in meters around the given point.
        /// </summary>
        Task<List<MerchantSearchResult>> SearchMerchantsNearbyAsync(double latitude, double longitude, double radiusInMeters);
        /// <summary>
        /// Location is optional here, unlike in the nearby search.
        /// </summary>
        Task<List<MerchantSearchResult>> SearchMerchantsByNameAsync(string name, double? latitude, double? longitude);
        Task<MerchantDetails> GetMerchantDetailsAsync(int merchantId);
        Task<MembershipData> AddMembershipAsync(int merchantId);
        Task CancelMembershipAsync(int merchantId);
        Task<List<MembershipData>> GetAllMembershipDataAsync();
        Task<MembershipData> GetMembershipDataAsync(int merchantId);
        Task<List<RewardsLeaderboardItem>> GetRewardsLeaderboardAsync(int merchantId);
        Task<EventDetails> GetEventDetailsAsync(int eventId);
        /// <summary>
        /// Returns the network Notification type, which is separate from the NotificationData rows
        /// kept locally.
        /// </summary>
        Task<List<Notification>> GetNotificationsAsync();
        Task<NotificationSettings> GetNotificationSettingsAsync();
        Task SetNotificationSettings(int merchantId, bool isEnabled);
        Task<RewardsQrResult> ClaimPointsFromQrAsync(string token);
        Task SendReferralsAsync(int merchantId, SendReferralsPayload payload);
    }
}
