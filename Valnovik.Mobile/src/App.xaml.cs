/*
 * Sets up the app shell. It loads settings, subscribes to push messages, initializes mapping, XAML
 * resources and the culture, then shows the login or main page depending on whether an auth token
 * is stored. A successful login calls back into ShowMainUi, which shows the main page and
 * registers for push. LogOut clears settings and local data before returning to login. Push ids
 * are sent to the server in the background, opened notifications are routed to a screen, and app
 * links claim QR points and report the result in an alert.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Valnovik.Mobile.Pages;
using Valnovik.Mobile.Net;
using Valnovik.Mobile.Settings;
using Valnovik.Mobile.Data;
using Valnovik.Mobile.PlatformServices;
using Valnovik.Mobile.Resources;
using System.Threading.Tasks;
using Valnovik.Mobile.Services;
using WhiteLabel.Shared.Models;
using Microsoft.AppCenter;
using System.Linq;
using Valnovik.Mobile.Extensions;
using System;
using Humanizer;
using Valnovik.Mobile.Helpers;

namespace Valnovik.Mobile
{
    public partial class App : Application
    {
        /// <summary>
        /// IsLoggedIn reads UserAuthToken from these settings, so the Reset call in LogOut is what
        /// makes the app count as logged out.
        /// </summary>
        private readonly IAppSettings _settings;

        public static new App Current => (App) Application.Current;

        public bool IsLoggedIn => !string.IsNullOrEmpty(_settings.UserAuthToken);

        public App()
        {
            _settings = DependencyContainer.Get<IAppSettings>();

            MessagingCenter.Subscribe<Application, string>(this, Messaging.PushIdAvailable, OnPushIdAvailable);
            MessagingCenter.Subscribe<Application, PushPayload>(this, Messaging.PushNotificationOpened,
                (a, p) => HandlePushNotificationOpened(p));

            AutoMapperConfig.Initialize();
            // This loads the App.xaml resources, so it runs before any page below is built.
            InitializeComponent();

            // The culture is set before the first page, so Strings lookups on that page use the
            // device culture.
            InitLocale();

            if (!this.IsLoggedIn)
            {
                ShowLoginUi();
            }
            else
            {
                ShowMainUi();
            }
        }

        // Getting current locale and set translations resource for resx file.

        void InitLocale()
        {
            var localizer = DependencyService.Get<ILocalize>();
            var culture = localizer.GetCurrentCultureInfo();

            localizer.SetLocale(culture);
            Strings.Culture = culture;
        }

        private void ShowLoginUi()
        {
            // ShowMainUi is passed as the login callback, which is the only path from login to the
            // main page here.
            MainPage = new LoginPage(this.ShowMainUi);
        }

        private void ShowMainUi()
        {
            MainPage = new MainPage();

            // Registration runs every time the main UI appears, both at a logged-in startup and
            // after each login.
            DependencyContainer.Get<IPushService>().Register();
        }

        /// <summary>
        /// As an async void method, it returns to its caller at the first await, and the login page
        /// appears only later.
        /// </summary>
        public async void LogOut()
        {
            _settings.Reset();
            // The login page appears once the data reset has finished, so a new session's data is
            // never emptied by it.
            await Task.Run(DataStore.Reset);
            this.ShowLoginUi();
        }

        protected override void OnStart()
        {
            AppCenter.Start("android={android-app-secret};" +
                "ios={ios-app-secret}",
                typeof(Microsoft.AppCenter.Analytics.Analytics), typeof(Microsoft.AppCenter.Crashes.Crashes));
        }

        private void OnPushIdAvailable(Application app, string pushId)
        {
            // A worker thread does the send, so the message handler returns at once.
            Task.Run(async () => await Run.SafelyAndSilentlyAsync(async () =>
            {
                await SendPushIdToServer(pushId);
            }));
        }

        private async Task SendPushIdToServer(string pushId)
        {
            var api = DependencyContainer.Get<IApiClient>();
            await api.SetPushIdAsync(pushId);
        }

        private void HandlePushNotificationOpened(PushPayload payload)
        {
            // The push message may not arrive on the UI thread, and navigation has to happen
            // there.
            Device.BeginInvokeOnMainThread(() =>
            {
                // While the login page is showing, an opened notification is ignored.
                if (MainPage is MainPage mainPage)
                {
                    if (mainPage.Navigation.ModalStack.Any())
                    {
                        mainPage.Navigation.PopModalAsync(false);
                    }

                    // The modal is closed and the detail stack is popped without animation, so
                    // routing starts from the root screen.
                    mainPage.Detail.Navigation.PopToRootAsync(false);

                    if (payload.Category == NotificationCategory.MemberEvent)
                    {
                        var page = new NotificationsPage();
                        mainPage.Navigation.PushModalAsync(page.AsNavigationModal());
                    }
                    else
                    {
                        // This requires the detail to be a NavigationPage whose current page is a
                        // MembershipsPage; any other page type throws an InvalidCastException
                        // here.
                        var memberships = (MembershipsPage)((NavigationPage)mainPage.Detail).CurrentPage;
                        memberships.OnPushNotificationOpened(payload);
                    }
                }
            });
        }

        public void HandleAppLink(string linkUrl)
        {
            Task.Run(async () =>
            {
                // The HUD is disposed only after the claim has finished or failed, so it covers
                // the whole request.
                using (new HudHelper())
                {
                    await Run.SafelyAsync(async () =>
                    {
                        await ClaimPointsFromQrAsync(linkUrl);
                    });
                }
            });
        }

        private async Task ClaimPointsFromQrAsync(string url)
        {
            var uri = new Uri(url);
            // Takes the first query parameter's value, decoded, so "?t=abc&s=1" gives "abc". A query
            // with no '=' throws here.
            var token = Uri.UnescapeDataString(uri.Query.Split(new[] { '=', '&' })[1]);

            var result = await DependencyContainer.Get<IApiClient>()
                .ClaimPointsFromQrAsync(token);

            // This asks any subscribers to reload their data so they show the new points.
            MessagingCenter.Send(this, Messaging.RefreshRequested);

            Device.BeginInvokeOnMainThread(() =>
            {
                // For example, if Rewards_Point is "point" and Amount is 5, ToQuantity gives "5
                // points".
                var message = string.Format(Strings.Alert_QrRewardsClaimed_Message,
                     Strings.Rewards_Point.ToQuantity(result.Amount), result.MerchantName);

                MainPage.DisplayAlert(Strings.Alert_QrRewardsClaimed_Title, message, Strings.Common_OK);
            });
        }
    }
}
