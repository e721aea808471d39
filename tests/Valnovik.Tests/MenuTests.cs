/*
 * Opens items from the main menu on a signed-in app and checks where each one leads. The
 * notifications list is checked against the server's stored notifications. Sign-out must clear the
 * saved token and the local membership table. The help and about entries are covered as well.
 * Expected data comes from TestApp.State, the server's store, so the assertions follow whatever
 * the server holds.
 */
using System.Linq;
using System.Threading;
using Valnovik.Mobile;
using Valnovik.Mobile.Data;
using Valnovik.Mobile.Pages;
using Valnovik.Mobile.PlatformServices;
using Valnovik.Mobile.Resources;
using Valnovik.Mobile.Settings;
using Valnovik.Mobile.ViewModels;
using Valnovik.Phone;
using Xamarin.Forms;
using Xunit;

namespace Valnovik.Tests
{
	public class MenuTests
	{
		[Fact]
		public void Notifications_NewestFirst_WithoutOldOnes_AndADeletedOneStaysDeleted()
		{
			TestApp.StartSignedIn(out _, 1);
			TestApp.WaitFor(() => TestApp.MembershipsViewModel.Memberships.Count == 1, "the memberships");

			TestApp.OpenMenu(Strings.Menu_Notifications);
			TestApp.WaitFor(() => TestApp.TopPage() is NotificationsPage, "the notifications page");
			var viewModel = TestApp.Invoke(() => (NotificationsViewModel)TestApp.TopPage().BindingContext);
			// Merchant 1's notification ids from the last 30 days, newest first, are what the page
			// should list.
			var expected = TestApp.State.Notifications
				.Where(m => m.MerchantId == 1 && m.DateSent > System.DateTime.UtcNow.AddDays(-30))
				.OrderByDescending(m => m.DateSent).Select(m => m.Id).ToArray();
			// At least two are needed so one is left to check after the delete.
			Assert.True(expected.Length >= 2);
			TestApp.WaitFor(() => viewModel.Notifications.Count == expected.Length, "the notifications");
			Assert.Equal(expected, TestApp.Invoke(() => viewModel.Notifications.Select(m => m.Notification.Id).ToArray()));
			Assert.Equal("Basque Bean Café", TestApp.Invoke(() => viewModel.Notifications[0].AppName));

			// The time reads the same on a phone away from UTC.
			var zone = System.Environment.GetEnvironmentVariable("TZ");
			// On Unix, .NET reads TZ when the time-zone cache is cleared, so the app sees a zone
			// other than UTC. The old value is put back in finally, and the cache is cleared
			// again.
			System.Environment.SetEnvironmentVariable("TZ", "America/Boise");
			System.TimeZoneInfo.ClearCachedData();
			try
			{
				// The relative text must read the same as under UTC, not shifted by the zone's
				// offset.
				Assert.Equal("3 hours ago", TestApp.Invoke(() => viewModel.Notifications[0].DateSent));
			}
			finally
			{
				System.Environment.SetEnvironmentVariable("TZ", zone);
				System.TimeZoneInfo.ClearCachedData();
			}

			// The delete is awaited before the refresh so the two cannot overlap.
			TestApp.Invoke(() => viewModel.DeleteItemAsync(viewModel.Notifications[0])).GetAwaiter().GetResult();
			TestApp.Invoke(() => viewModel.RefreshCommand.Execute(null));
			TestApp.WaitFor(() => !viewModel.IsRefreshing && viewModel.Notifications.Count == expected.Length - 1, "the refreshed list");
			Assert.DoesNotContain(expected[0], TestApp.Invoke(() => viewModel.Notifications.Select(m => m.Notification.Id).ToArray()));

			TestApp.Done();
			// Done closes the notifications modal, and the test waits until no modal remains.
			TestApp.WaitFor(() => Application.Current.MainPage.Navigation.ModalStack.Count == 0, "the modal to close");
		}

		[Fact]
		public void SignOut_ReturnsToLogin_AndEmptiesTheMembershipTable()
		{
			TestApp.StartSignedIn(out _, 3);
			TestApp.WaitFor(() => TestApp.MembershipsViewModel.Memberships.Count == 1, "the memberships");

			TestApp.OpenMenu(Strings.Menu_SignOut);

			TestApp.WaitFor(() => Application.Current.MainPage is LoginPage, "the login page");
			Assert.Null(DependencyContainer.Get<IAppSettings>().UserAuthToken);
			var repository = DependencyContainer.Get<IMembershipRepository>();
			// The table may empty after the login page shows, so it is polled for up to 10
			// seconds.
			Assert.True(SpinWait.SpinUntil(() => repository.GetMembershipsAsync().GetAwaiter().GetResult().Count == 0, 10000), "the empty membership table");
		}

		[Fact]
		public void About_ShowsTheVersion_AndOpensLegal_AndGetHelpOpensMail()
		{
			TestApp.StartSignedIn(out _);

			TestApp.OpenMenu(Strings.Menu_GetHelp);
			// Get help opens a mailto: link, read from the URIs PhoneHost recorded.
			Assert.StartsWith("mailto:", PhoneHost.OpenedUris.Last());

			TestApp.OpenMenu(Strings.Menu_About);
			TestApp.WaitFor(() => TestApp.TopPage() is AboutPage, "the about page");
			var about = TestApp.Invoke(() => TestApp.TopPage());
			// The version comes from the platform's IApplication service, so the label is matched
			// against whatever that reports.
			var version = DependencyService.Get<IApplication>().GetVersion();
			Assert.Contains(string.Format(Strings.About_Version, version), TestApp.Invoke(() => TestApp.Descendants(about).OfType<Label>().Select(m => m.Text).ToList()));

			TestApp.Click(about, Strings.About_Legal);
			TestApp.WaitFor(() => TestApp.TopPage() is LegalPage, "the legal page");
		}
	}
}
