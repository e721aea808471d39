/*
 * Backs a referral screen for one membership. It copies the membership's referral incentives into
 * bindable properties, keeps the friends the user picked, and sends those friends a referral
 * message through the API client. The constructor and each membership update fill in the offers
 * and a default message that holds a link built from the merchant id. SendReferralsAsync checks
 * the sender name and message and makes sure the link is still in the text. It then hands off to
 * the internal sender, which parses each friend's first phone number, drops invalid numbers with a
 * confirmation, posts the payload and clears the chosen friends on success.
 */
namespace Valnovik.Mobile.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text.RegularExpressions;
    using System.Threading.Tasks;
    using Components;
    using Humanizer;
    using PlatformServices;
    using WhiteLabel.Shared.DTOs;
    using WhiteLabel.Shared.Util;
    using Net;
    using Resources;
    using Services;
    using Settings;
    using Xamarin.Forms;
    using PhoneNumber = WhiteLabel.Shared.Util.PhoneNumber;

    public sealed class ReferralsViewModel : MembershipDetailChildViewModel
    {
        /// <summary>
        /// The page binds to and observes these values. HasReferralProgram starts as true until a
        /// membership without incentives turns it off.
        /// </summary>
        public static readonly BindableProperty IsBusyProperty = BindableProperty.Create(nameof(IsBusy), typeof(bool), typeof(ReferralsViewModel), false);
        public static readonly BindableProperty HasReferralProgramProperty = BindableProperty.Create(nameof(HasReferralProgram), typeof(bool), typeof(ReferralsViewModel), true);
        public static readonly BindableProperty MyOfferProperty = BindableProperty.Create(nameof(MyOffer), typeof(string), typeof(ReferralsViewModel));
        public static readonly BindableProperty TheirOfferProperty = BindableProperty.Create(nameof(TheirOffer), typeof(string), typeof(ReferralsViewModel));
        public static readonly BindableProperty FromProperty = BindableProperty.Create(nameof(From), typeof(string), typeof(ReferralsViewModel));
        public static readonly BindableProperty MessageProperty = BindableProperty.Create(nameof(Message), typeof(string), typeof(ReferralsViewModel));

        private readonly IAppSettings _settings;
        private readonly IAlertService _alertService;
        private readonly IApiClient _apiClient;

        /// <summary>
        /// The friends the user picked. OnFriendsChosen replaces the whole contents, and a send
        /// clears them only after it succeeds.
        /// </summary>
        public ObservableCollectionEx<Contact> Friends { get; }

        public bool IsBusy
        {
            get => (bool) GetValue(IsBusyProperty);
            set => SetValue(IsBusyProperty, value);
        }

        public bool HasReferralProgram
        {
            get => (bool) GetValue(HasReferralProgramProperty);
            set => SetValue(HasReferralProgramProperty, value);
        }

        public string MyOffer
        {
            get => (string) GetValue(MyOfferProperty);
            set => SetValue(MyOfferProperty, value);
        }

        public string TheirOffer
        {
            get => (string) GetValue(TheirOfferProperty);
            set => SetValue(TheirOfferProperty, value);
        }

        public string From
        {
            get => (string) GetValue(FromProperty);
            set => SetValue(FromProperty, value);
        }

        public string Message
        {
            get => (string) GetValue(MessageProperty);
            set => SetValue(MessageProperty, value);
        }

        public ReferralsViewModel(MembershipData membership, IAppSettings settings, IAlertService alertService, IApiClient apiClient) : base(membership)
        {
            _settings = settings;
            _alertService = alertService;
            _apiClient = apiClient;

            Friends = new ObservableCollectionEx<Contact>();
            // The sender name starts as the stored first name and can be edited. An empty value
            // blocks sending.
            From = settings.UserFirstName;
            
            // Runs the same fill-in as later membership updates, so the offers and default message
            // are set from the start.
            OnMembershipUpdated(membership);
        }

        protected override void OnMembershipUpdated(MembershipData membership)
        {
            // Without incentives the flag is cleared, and the offers and message keep whatever
            // values they already had.
            if (membership.ReferralIncentives == null)
            {
                HasReferralProgram = false;
                return;
            }
            
            HasReferralProgram = true;
            MyOffer = membership.ReferralIncentives.MyOffer;
            TheirOffer = membership.ReferralIncentives.TheirOffer;
            // Replaces any message the user edited whenever the membership is updated.
            Message = string.Format(Strings.Referrals_SmsBodyFormat, membership.MerchantName, GetReferralLink());
        }

        public void OnFriendsChosen(IReadOnlyCollection<Contact> friends)
        {
            // Copies the chosen contacts into a list and swaps the collection's contents in one
            // call.
            Friends.Replace(friends.ToList());
        }

        public async Task SendReferralsAsync()
        {
            if (string.IsNullOrEmpty(From))
            {
                await _alertService.DisplayAlert(Strings.Alert_Title_Generic, Strings.Alert_ReferralsFromEmpty, Strings.Common_OK);
                return;
            }

            if (string.IsNullOrEmpty(Message))
            {
                await _alertService.DisplayAlert(Strings.Alert_Title_Generic, Strings.Alert_ReferralsMessageEmpty, Strings.Common_OK);
                return;
            }

            var referralLink = GetReferralLink();

            // If the user removed or changed the link, it is added after a blank line so every
            // sent message carries it. The change also shows in the bound Message.
            if (!Message.Contains(referralLink))
            {
                Message += $"\n\n{referralLink}";
            }

            await Run.SafelyAsync(SendReferralsInternalAsync);
        }

        private async Task SendReferralsInternalAsync()
        {
            IsBusy = true;
            try
            {
                var phoneNumbers = await GetPhoneNumbersAsync();
                // RemoveAll returns how many numbers it dropped. For example, 5 contacts with 2
                // invalid numbers leave 3 to send and a count of 2.
                var invalidPhoneNumberCount = phoneNumbers.RemoveAll(m => !m.IsValidNumber);

                if (!phoneNumbers.Any())
                {
                    // Busy is cleared before any alert that waits on the user, and it is set again
                    // only if they choose to continue.
                    IsBusy = false;
                    await _alertService.DisplayAlert(Strings.Alert_Title_Generic, Strings.Alert_ReferralsNoValidPhoneNumbers, Strings.Common_OK);
                    return;
                }

                if (invalidPhoneNumberCount > 0)
                {
                    IsBusy = false;
                    // The count in the alert is of the valid numbers that will be sent, joined to
                    // the friend word by Humanizer's ToQuantity.
                    var alertMsg = string.Format(Strings.Alert_ReferralsSomeInvalidPhoneNumbers, Strings.Referrals_Friend.ToQuantity(phoneNumbers.Count));
                    var shouldContinue = await _alertService.DisplayAlert(Strings.Alert_Title_Generic, alertMsg, Strings.Common_Continue, Strings.Common_Cancel);

                    if (!shouldContinue)
                    {
                        return;
                    }

                    IsBusy = true;
                }

                // CountryCode stays null when the parsed number has none. The national number is
                // sent as its digit string.
                var data = new SendReferralsPayload
                {
                    From = From,
                    Message = Message,
                    PhoneNumbers = phoneNumbers.Select(m => new ReferralPhoneNumber
                    {
                        CountryCode = m.CountryCode?.ToString(),
                        Number = m.NationalNumber.ToString()
                    }).ToList()
                };

                await _apiClient.SendReferralsAsync(Membership.MerchantId, data);
                // Friends are cleared only after the API call returns. If it throws, the list
                // stays, so the same friends can be sent again.
                Friends.Clear();
            }
            finally
            {
                IsBusy = false;
            }
            
            // The success alert sits outside the try, so it shows only when no exception left the
            // block above.
            await _alertService.DisplayAlert(Strings.Alert_Title_Done, Strings.Alert_ReferralsSent, Strings.Common_OK);
        }

        private Task<List<PhoneNumber>> GetPhoneNumbersAsync()
        {
            // Cleaning and parsing the numbers runs on the thread pool through Task.Run.
            return Task.Run(() =>
            {
                var defaultRegionCode = PhoneNumberUtil.GetRegionCode(_settings.UserCountryCode);
                // Only each contact's first phone number is used. Every character except digits
                // and '+' is stripped, so "(555) 123-4567" becomes "5551234567". The result is
                // then parsed with the user's country as the default region.
                return Friends
                    .Select(m => Regex.Replace(m.PhoneNumbers.First().Value, @"[^0-9+]", ""))
                    .Select(m => PhoneNumberUtil.Parse(m, defaultRegionCode))
                    .ToList();
            });
        }

        private string GetReferralLink()
        {
            // The same string goes into the default message and is checked for before sending, so
            // both must come from this method.
            return $"http://referrals.example/r/{Membership.MerchantId}";
        }
    }
}
