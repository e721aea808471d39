/*
 * Builds the notification list by pairing each stored notification with its merchant's membership
 * to get a logo and a name. A remote load fetches notifications, maps them to NotificationData,
 * saves them through the notifications repository and then reuses the local load to rebuild the
 * list from storage. Deleting marks the notification as deleted in storage before removing it from
 * the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using Humanizer;
using Valnovik.Mobile.Components;
using Valnovik.Mobile.Data;
using Valnovik.Mobile.Data.Models;
using Valnovik.Mobile.Net;
using Valnovik.Mobile.Resources;
using WhiteLabel.Shared.DTOs;

namespace Valnovik.Mobile.ViewModels
{
    public class NotificationsViewModel : RemoteViewModel
    {
        private readonly IMembershipRepository _membershipRepo;
        private readonly INotificationsRepository _notificationsRepo;
        private readonly IApiClient _apiClient;

        public ObservableCollectionEx<NotificationItemViewModel> Notifications { get; }

        public NotificationsViewModel(IViewModelHandler handler, IMembershipRepository membershipRepo,
            INotificationsRepository notificationsRepo, IApiClient apiClient)
            : base(handler)
        {
            _membershipRepo = membershipRepo;
            _notificationsRepo = notificationsRepo;
            _apiClient = apiClient;

            _apiClient.SetCancellationTokenSource(this);

            this.Notifications = new ObservableCollectionEx<NotificationItemViewModel>();
        }

        protected override async Task LoadLocalAsync()
        {
            await _membershipRepo.InitializeAsync();
            await _notificationsRepo.InitializeAsync();

            var memberships = await _membershipRepo.GetMembershipsAsync();
            var notifications = await _notificationsRepo.GetNotificationsAsync();

            SetNotifications(memberships, notifications);
        }

        protected override async Task LoadRemoteAsync()
        {
            var remoteNotifications = await _apiClient.GetNotificationsAsync();
            // Relies on AutoMapper's static Mapper having a map from the API notification type to
            // NotificationData.
            var notificationData = Mapper.Map<NotificationData[]>(remoteNotifications);

            await _notificationsRepo.UpdateNotificationsAsync(notificationData);

            await LoadLocalAsync();

            // LoadLocalAsync does not set IsEmpty, so the remote load and the delete path set it
            // themselves.
            IsEmpty = !Notifications.Any();
        }

        public async Task DeleteItemAsync(NotificationItemViewModel model)
        {
            await _notificationsRepo.SetNotificationDeletedAsync(model.Notification.Id);

            Notifications.Remove(model);

            IsEmpty = !Notifications.Any();
        }

        private void SetNotifications(ICollection<MembershipData> memberships, ICollection<NotificationData> notifications )
        {
            // Inner join: a notification whose MerchantId matches no membership is dropped, and a
            // merchant listed twice among memberships would show the notification twice. The
            // result is ordered newest first by DateSent.
            var models = notifications
                        .Join(memberships, n => n.MerchantId, m => m.MerchantId, (n, m) => new { n, m })
                        .OrderByDescending(a => a.n.DateSent)
                        .Select(a => new NotificationItemViewModel(a.n)
                        {
                            LogoUrl = a.m.MerchantLogoUrls.Small ?? Images.PlaceDefault,
                            AppName = a.m.MerchantName
                        })
                        .ToList();

            Notifications.Replace(models);
        }
    }

    public class NotificationItemViewModel
    {
        public readonly NotificationData Notification;

        public string LogoUrl { get; set; }
        public string AppName { get; set; }
        public string Message => Notification.Message;
        /// <summary>
        /// Recomputed on each read. The date is converted to local time and turned by Humanizer
        /// into a relative phrase measured against the current local time, using the app's string
        /// culture.
        /// </summary>
        public string DateSent => Notification.DateSent.ToLocalTime().Humanize(true, DateTime.Now, Strings.Culture);

        public NotificationItemViewModel(NotificationData notificationData)
        {
            Notification = notificationData;
        }
    }
}
