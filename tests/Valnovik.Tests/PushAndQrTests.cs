/*
 * Feeds push payloads and app links into the running app and checks where they lead. A push with a
 * category and a merchant AppId opens that merchant's membership detail at the category's tab. A
 * member event opens the notifications page instead. A QR link claims points on the server once,
 * and reusing the same token only raises an error alert.
 */
using System.Linq;
using Valnovik.Mobile.Pages;
using Valnovik.Mobile.Resources;
using Valnovik.Mobile.Services;
using Valnovik.Mobile.Views;
using Valnovik.Phone;
using WhiteLabel.Shared.Models;
using Xamarin.Forms;
using Xunit;

namespace Valnovik.Tests
{
	public class PushAndQrTests
	{
		[Fact]
		public void OpenedNotification_ShowsTheMembershipDetail_AtItsTab()
		{
			// Merchants 1 and 3 are joined, so the push for AppId 3 has to pick the second group.
			TestApp.StartSignedIn(out _, 1, 3);
			TestApp.WaitFor(() => TestApp.MembershipsViewModel.Memberships.Count == 2, "the memberships");

			PhoneHost.OpenNotification(new PushPayload { Category = NotificationCategory.Events, AppId = 3 });

			TestApp.WaitFor(() => TestApp.TopPage() is MembershipDetailPage, "the membership detail");
			var page = TestApp.Invoke(() => TestApp.TopPage());
			Assert.Equal("Owyhee Taproom", TestApp.Invoke(() => page.Title));
			// Events land on index 2 of the detail's ViewSwitcher.
			TestApp.WaitFor(() => TestApp.Find<ViewSwitcher>(page).CurrentIndex == 2, "the events tab");

			// A member event opens the notifications page instead.
			PhoneHost.OpenNotification(new PushPayload { Category = NotificationCategory.MemberEvent, AppId = 3 });
			TestApp.WaitFor(() => TestApp.TopPage() is NotificationsPage, "the notifications page");
		}

		[Fact]
		public void QrLink_ClaimsThePoints_ShowsTheAlert_AndAReusedTokenShowsTheError()
		{
			TestApp.StartSignedIn(out var phone, 2);
			TestApp.WaitFor(() => TestApp.MembershipsViewModel.Memberships.Count == 1, "the memberships");

			TestApp.Invoke(() => Valnovik.Mobile.App.Current.HandleAppLink("https://app.example/qr?t=QR-PIZZA-10"));

			// Alerts are matched with EndsWith because the recorded alert text ends with this
			// formatted message.
			var claimed = string.Format(Strings.Alert_QrRewardsClaimed_Message, "10 points", "Foothills Pizza & Pints");
			TestApp.WaitFor(() => TestApp.LastAlert()?.EndsWith(claimed) == true, "the points alert");
			Assert.Equal(10, TestApp.User(phone).Memberships[2].Points);
			// The list refresh after the claim shows the new balance of 10.
			TestApp.WaitFor(() => TestApp.MembershipsViewModel.Memberships[0].Membership.Rewards.PointBalance == 10, "the refreshed list");
			TestApp.WaitFor(() => !PhoneHost.HudShowing, "the HUD to close");

			TestApp.Invoke(() => Valnovik.Mobile.App.Current.HandleAppLink("https://app.example/qr?t=QR-PIZZA-10"));
			// Reusing the token must add no second points alert: exactly one alert mentions 10
			// points, and the newest one is a different alert.
			TestApp.WaitFor(() => PhoneHost.Alerts.Count(m => m.Contains("10 points")) == 1 && TestApp.LastAlert() != null && !TestApp.LastAlert().EndsWith(claimed), "the error alert");
			Assert.Contains("already", TestApp.LastAlert());
			TestApp.WaitFor(() => !PhoneHost.HudShowing, "the HUD to close");
			// The server balance stays at 10.
			Assert.Equal(10, TestApp.User(phone).Memberships[2].Points);
		}
	}
}
