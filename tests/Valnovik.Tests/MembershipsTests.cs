/*
 * Drives the memberships list and the settings page through TestApp against the local API server.
 * A user is registered and joined to merchants by id, then the app is started, and each test waits
 * on the list's view model before asserting. The first test restarts the app with the server
 * stopped and checks that the list is still filled. The second changes the sort order, the detail
 * level and one notification switch on the settings page. It then checks the server's user record
 * and the saved settings. Each server stop is paired with a restart in a finally block, so later
 * tests find the server up.
 */
using System.Linq;
using Valnovik.Mobile;
using Valnovik.Mobile.Net;
using Valnovik.Mobile.Pages;
using Valnovik.Mobile.Resources;
using Valnovik.Mobile.Settings;
using Valnovik.Mobile.Types;
using Valnovik.Mobile.Views;
using Valnovik.Phone;
using Xamarin.Forms;
using Xunit;

namespace Valnovik.Tests
{
	public class MembershipsTests
	{
		/// <summary>
		/// Raises row selection for the named cell through the model of the first TableView below
		/// the page, on the UI thread.
		/// </summary>
		static void TapCell(Page page, string name)
		{
			TestApp.Invoke(() => ((ITableViewController)TestApp.Find<TableView>(page)).Model.RowSelected(page.FindByName<Cell>(name)));
		}

		/// <summary>
		/// Membership names in list order, read on the UI thread through TestApp.Invoke.
		/// </summary>
		static string[] Names() => TestApp.Invoke(() => TestApp.MembershipsViewModel.Memberships.Select(m => m.Name).ToArray());

		[Fact]
		public void Memberships_ComeFromTheApi_ThenFromTheCacheWhenTheApiIsDown()
		{
			// Merchants 1 and 2 are joined before the app starts, so the first load brings exactly
			// two groups.
			TestApp.StartSignedIn(out _, 2, 1);
			TestApp.WaitFor(() => TestApp.MembershipsViewModel.Memberships.Count == 2, "the memberships");
			Assert.Equal(new[] { "Basque Bean Café", "Foothills Pizza & Pints" }, Names());

			// Rows: rewards reached, the next reward, offers by expiry, events and the referral row.
			var bean = TestApp.Invoke(() => TestApp.MembershipsViewModel.Memberships[0].ToList());
			// The first group yields four rows whose TargetTabIndex runs 0 to 3 in order, and each
			// row has detail text.
			Assert.Equal(new[] { 0, 1, 2, 3 }, bean.Select(m => m.TargetTabIndex).ToArray());
			Assert.All(bean, m => Assert.False(string.IsNullOrEmpty(m.DetailText)));
			Assert.False(TestApp.Invoke(() => TestApp.MembershipsViewModel.IsEmpty));

			// With the server stopped, the second PhoneHost.Start has to fill the list from what
			// the first start stored on the phone.
			TestApp.StopServer();
			try
			{
				PhoneHost.Start();
				TestApp.WaitFor(() => TestApp.MembershipsViewModel.Memberships.Count == 2, "the cached memberships");
				Assert.Equal(new[] { "Basque Bean Café", "Foothills Pizza & Pints" }, Names());
			}
			finally
			{
				// Restarting in finally keeps the server up for later tests even when the
				// cached-list wait times out.
				TestApp.RestartServer();
			}

			// Tapping a row opens the detail at the row's tab.
			TestApp.Invoke(() =>
			{
				var group = TestApp.MembershipsViewModel.Memberships[0];
				// Row 2 of group 0 is the row whose TargetTabIndex the assertion above showed to
				// be 2; the detail that opens is checked by its title.
				TestApp.Memberships.FindByName<ListView>("MembershipsList").NotifyRowTapped(0, 2, null);
			});
			TestApp.WaitFor(() => TestApp.TopPage() is MembershipDetailPage, "the membership detail");
			Assert.Equal("Basque Bean Café", TestApp.Invoke(() => TestApp.TopPage().Title));
		}

		[Fact]
		public void Settings_SortAndDetailLevel_ReorderAndRerenderTheList_AndSwitchesReachTheApi()
		{
			// Merchants 1 and 3 are joined. The QR claim below then gives merchant 3 one visit,
			// which later moves it first when sorting by visits.
			TestApp.StartSignedIn(out var phone, 1, 3);
			DependencyContainer.Get<IApiClient>().ClaimPointsFromQrAsync("QR-TAP-50").GetAwaiter().GetResult();
			// The claim went straight to the API, so the list only shows the visit after an
			// explicit refresh.
			TestApp.Invoke(() => TestApp.MembershipsViewModel.RefreshCommand.Execute(null));
			TestApp.WaitFor(() => TestApp.MembershipsViewModel.Memberships.Count == 2 && TestApp.MembershipsViewModel.Memberships[1].Membership.TotalVisits == 1, "the memberships");
			Assert.Equal(new[] { "Basque Bean Café", "Owyhee Taproom" }, Names());

			TestApp.OpenMenu(Strings.Menu_Settings);
			TestApp.WaitFor(() => TestApp.TopPage() is SettingsPage, "the settings page");
			var settingsPage = TestApp.Invoke(() => (SettingsPage)TestApp.TopPage());

			// Each answer is set before the tap that opens its picker's sheet.
			PhoneHost.Answer(Strings.Settings_HomeScreen_SortBy_MostVisited);
			TapCell(settingsPage, "SortByPicker");
			PhoneHost.Answer(Strings.Settings_HomeScreen_DetailLevel_Minimal);
			TapCell(settingsPage, "DetailLevelPicker");
			// At Minimal, UpcomingRewardsSwitch becomes disabled; the wait stands for all the
			// notification-type switches.
			TestApp.WaitFor(() => !settingsPage.FindByName<SwitchCell>("UpcomingRewardsSwitch").IsEnabled, "the switches disabled at Minimal");

			// A sheet dismissed without a choice (the back button) keeps the value.
			PhoneHost.Answer(null);
			TapCell(settingsPage, "DetailLevelPicker");
			// An empty Invoke waits for one trip through the UI thread before the picker value is
			// read.
			TestApp.Invoke(() => { });
			Assert.Equal(Strings.Settings_HomeScreen_DetailLevel_Minimal, TestApp.Invoke(() => settingsPage.FindByName<PickerCell>("DetailLevelPicker").CurrentValue));

			// One switch per membership; turning one off reaches the API.
			TestApp.WaitFor(() => settingsPage.FindByName<TableSection>("NotificationsSection").OfType<ImageSwitchCell>().Count() == 2, "the notification switches");
			// Switches are matched by merchant name, while the server keys the user's memberships
			// by merchant id, 3 for Owyhee Taproom.
			TestApp.Invoke(() => settingsPage.FindByName<TableSection>("NotificationsSection").OfType<ImageSwitchCell>().First(m => m.Text == "Owyhee Taproom").On = false);
			TestApp.WaitFor(() => !TestApp.User(phone).Memberships[3].NotificationsEnabled, "the setting on the server");

			// With the API down a flip goes back once, to the value the server accepted, and stays.
			var owyhee = TestApp.Invoke(() => settingsPage.FindByName<TableSection>("NotificationsSection").OfType<ImageSwitchCell>().First(m => m.Text == "Owyhee Taproom"));
			// Counts Toggled events: one for the test's flip and one for the switch going back.
			// Exactly 2 after the half-second pause shows it did not flip again.
			var toggles = 0;
			owyhee.Toggled += (sender, e) => System.Threading.Interlocked.Increment(ref toggles);
			TestApp.StopServer();
			try
			{
				TestApp.Invoke(() => owyhee.On = true);
				TestApp.WaitFor(() => toggles >= 2, "the switch to go back");
				System.Threading.Thread.Sleep(500);
				Assert.Equal(2, toggles);
				Assert.False(TestApp.Invoke(() => owyhee.On));
			}
			finally
			{
				TestApp.RestartServer();
			}

			TestApp.Done();
			// After Done closes the settings modal, the list is re-sorted by visits, so Owyhee's
			// one visit puts it first. At Minimal every group has no rows.
			TestApp.WaitFor(() => Names().SequenceEqual(new[] { "Owyhee Taproom", "Basque Bean Café" }), "the list sorted by visits");
			Assert.All(TestApp.Invoke(() => TestApp.MembershipsViewModel.Memberships.ToList()), m => Assert.Empty(m));

			// Both choices are also kept in the app settings.
			var settings = DependencyContainer.Get<IAppSettings>();
			Assert.Equal(SortByOption.MostVisited, settings.SortByOption);
			Assert.Equal(DetailLevel.Minimal, settings.DetailLevel);
		}
	}
}
