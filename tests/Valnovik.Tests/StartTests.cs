/*
 * Checks both start paths. Logged out, the main page is the login page; signed in, it is MainPage
 * with MembershipsPage on its navigation detail. It also waits for the push id the phone wrote to
 * push-id.txt in its data folder to reach the server's user record.
 */
using System.IO;
using Valnovik.Mobile.Pages;
using Valnovik.Phone;
using Xamarin.Forms;
using Xunit;

namespace Valnovik.Tests
{
	public class StartTests
	{
		[Fact]
		public void Start_LoggedOut_ShowsLogin_LoggedIn_ShowsMemberships_AndRegistersPush()
		{
			TestApp.StartLoggedOut();
			Assert.IsType<LoginPage>(TestApp.Invoke(() => Application.Current.MainPage));

			TestApp.StartSignedIn(out var phone);
			var main = TestApp.Invoke(() => Application.Current.MainPage as MainPage);
			Assert.NotNull(main);
			Assert.IsType<MembershipsPage>(TestApp.Invoke(() => ((NavigationPage)main.Detail).CurrentPage));

			// IPushService.Register gave the phone a push id, and the app sent it to the API.
			TestApp.WaitFor(() => TestApp.User(phone).PushId != null, "the push id on the server");
			Assert.Equal(File.ReadAllText(Path.Combine(PhoneHost.DataFolder, "push-id.txt")).Trim(), TestApp.User(phone).PushId);
		}
	}
}
