/*
 * Edits two kinds of settings that are saved differently. The four home screen options are copied
 * from IAppSettings into bindable properties at construction. They are written back, followed by a
 * SettingsChanged message, only when CommitSettings runs, so leaving without it discards edits.
 * Per-merchant notification switches load from the server in LoadRemoteAsync, sorted by merchant
 * name. Each change goes to the server before the matching local row is updated.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Valnovik.Mobile.Components;
using Valnovik.Mobile.Net;
using Valnovik.Mobile.Settings;
using Valnovik.Mobile.Types;
using WhiteLabel.Shared.DTOs;
using Xamarin.Forms;

namespace Valnovik.Mobile.ViewModels
{
    /// <summary>
    /// Home screen options, kept here until CommitSettings saves them, and per-merchant
    /// notification switches, which are saved on the server as soon as they change.
    /// </summary>
    public class SettingsViewModel : RemoteViewModel
    {
        /// <summary>
        /// These defaults apply only until the constructor overwrites them from the stored
        /// settings.
        /// </summary>
        public static readonly BindableProperty DetailLevelProperty =
            BindableProperty.Create(nameof(DetailLevel), typeof (DetailLevel), typeof (SettingsViewModel), DetailLevel.Default);

        public static readonly BindableProperty SortByOptionProperty =
            BindableProperty.Create(nameof(SortByOption), typeof (SortByOption), typeof (SettingsViewModel), SortByOption.Alphabetically);

        public static readonly BindableProperty ShowUpcomingRewardsProperty =
            BindableProperty.Create(nameof(ShowUpcomingRewards), typeof (bool), typeof (SettingsViewModel), false);

        public static readonly BindableProperty ShowReferralOffersProperty =
            BindableProperty.Create(nameof(ShowReferralOffers), typeof (bool), typeof (SettingsViewModel), false);

        private readonly IAppSettings _settings;
        private readonly IApiClient _apiClient;

        public DetailLevel DetailLevel
        {
            get { return (DetailLevel) GetValue(DetailLevelProperty); }
            set { SetValue(DetailLevelProperty, value); }
        }

        public SortByOption SortByOption
        {
            get { return (SortByOption) GetValue(SortByOptionProperty); }
            set { SetValue(SortByOptionProperty, value); }
        }

        public bool ShowUpcomingRewards
        {
            get { return (bool) GetValue(ShowUpcomingRewardsProperty); }
            set { SetValue(ShowUpcomingRewardsProperty, value); }
        }

        public bool ShowReferralOffers
        {
            get { return (bool) GetValue(ShowReferralOffersProperty); }
            set { SetValue(ShowReferralOffersProperty, value); }
        }

        public ObservableCollectionEx<NotificationSettingItemViewModel> NotificationSettings { get; }

        public SettingsViewModel(IViewModelHandler handler, IAppSettings settings, IApiClient apiClient)
            : base(handler)
        {
            _settings = settings;
            _apiClient = apiClient;

            _apiClient.SetCancellationTokenSource(this);

            NotificationSettings = new ObservableCollectionEx<NotificationSettingItemViewModel>();

            // The page edits these copies; the stored values stay untouched until CommitSettings.
            DetailLevel = settings.DetailLevel;
            SortByOption = settings.SortByOption;
            ShowUpcomingRewards = settings.ShowUpcomingRewards;
            ShowReferralOffers = settings.ShowReferralOffers;
        }

        protected override Task LoadLocalAsync()
        {
            return Task.CompletedTask;
        }

        protected override async Task LoadRemoteAsync()
        {
            // A null response or a null Merchants list yields an empty list, which clears any rows
            // shown before.
            var notificationSettings = await _apiClient.GetNotificationSettingsAsync();

            var items = (notificationSettings?.Merchants ?? new List<MerchantNotificationSetting>())
                .OrderBy(m => m.MerchantName)
                .Select(m => new NotificationSettingItemViewModel(m))
                .ToList();

            // One Replace raises one change; the page rebuilds its cells from it on the UI thread.
            Device.BeginInvokeOnMainThread(() => NotificationSettings.Replace(items));
        }

        /// <summary>
        /// Throws when the server call fails, leaving the item unchanged.
        /// </summary>
        public async Task SetNotificationsEnabledAsync(int merchantId, bool enabled)
        {
            // Runs before the lookup, so a merchant missing from the list still has its setting
            // sent; in that case only the local row update is skipped.
            await _apiClient.SetNotificationSettings(merchantId, enabled);

            var item = NotificationSettings.FirstOrDefault(m => m.MerchantId == merchantId);
            if (item != null)
            {
                // The row keeps the value the server accepted; as a plain property it raises no
                // change notification.
                item.IsEnabled = enabled;
            }
        }

        /// <summary>
        /// Saves the home screen options and tells the memberships list to apply them.
        /// </summary>
        public void CommitSettings()
        {
            // All four values are written before the message is sent, so receivers of
            // SettingsChanged read the new values.
            _settings.DetailLevel = DetailLevel;
            _settings.SortByOption = SortByOption;
            _settings.ShowUpcomingRewards = ShowUpcomingRewards;
            _settings.ShowReferralOffers = ShowReferralOffers;

            // Sent with App.Current as sender, so a subscriber must register for that sender type
            // and this message to receive it.
            MessagingCenter.Send(App.Current, Messaging.SettingsChanged);
        }
    }

    /// <summary>
    /// One merchant's notification switch, copied from the server's setting. MerchantId is the key
    /// SetNotificationsEnabledAsync uses to find the row.
    /// </summary>
    public class NotificationSettingItemViewModel
    {
        public int MerchantId { get; }
        public string MerchantName { get; }
        public string MerchantLogoUrl { get; }
        public bool IsEnabled { get; set; }

        public NotificationSettingItemViewModel(MerchantNotificationSetting setting)
        {
            MerchantId = setting.MerchantId;
            MerchantName = setting.MerchantName;
            MerchantLogoUrl = setting.MerchantLogoUrl;
            IsEnabled = setting.IsEnabled;
        }
    }
}
