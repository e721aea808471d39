/*
 * Drives the login page's pages from a logged-out start: the phone number on child 1, the
 * verification code on child 2 and the profile on child 3. The code sent for a number is read back
 * through PhoneHost.LastCode, keyed by dial code plus number. The first test checks the saved
 * login and the profile on the server's user record. It also checks that a restart goes straight
 * to the main page. The second test checks the alerts for a bad number, a missing code and a wrong
 * code.
 */
using System;
using System.Linq;
using Valnovik.Mobile;
using Valnovik.Mobile.Pages;
using Valnovik.Mobile.Resources;
using Valnovik.Mobile.Settings;
using Valnovik.Mobile.Views;
using Valnovik.Phone;
using Xamarin.Forms;
using Xunit;

namespace Valnovik.Tests
{
	public class SignInTests
	{
		/// <summary>
		/// While signed out, the app's main page is the login page.
		/// </summary>
		static LoginPage Login => (LoginPage)Application.Current.MainPage;

		/// <summary>
		/// Sets the first Entry on the given child page and raises its Completed event.
		/// </summary>
		static void Enter(int page, string text)
		{
			TestApp.Invoke(() =>
			{
				var entry = TestApp.Find<Entry>(Login.Children[page]);
				entry.Text = text;
				((IEntryController)entry).SendCompleted();
			});
		}

		static void Click(string name) => TestApp.Invoke(() => Login.FindByName<Button>(name).SendClicked());

		[Fact]
		public void SignIn_ByPhoneAndCode_SavesLoginAndProfile_AndOpensMemberships()
		{
			TestApp.StartLoggedOut();
			var phone = TestApp.NewPhoneNumber();
			var offUiThread = false;
			// Records whether CanRequestCode ever changes off the UI thread; checked once the code
			// page shows.
			TestApp.Invoke(() => ((BindableObject)Login.BindingContext).PropertyChanged += (s, e) => offUiThread |= e.PropertyName == "CanRequestCode" && !UiThread.IsCurrent);
			// The default region is US.
			Assert.Equal("US", TestApp.Invoke(() => ((Valnovik.Mobile.ViewModels.LoginViewModel)Login.BindingContext).CountryCode.RegionCode));

			Enter(1, phone);
			TestApp.WaitFor(() => Login.CurrentPage == Login.Children[2], "the code page");
			// Requesting another code is disabled on the code page.
			Assert.False(TestApp.Invoke(() => Login.FindByName<Button>("RequestCodeButton").IsEnabled));
			Assert.False(offUiThread);

			// The code is looked up under "1" plus the number, for example 12085551100.
			Enter(2, PhoneHost.LastCode("1" + phone));
			TestApp.WaitFor(() => Login.CurrentPage == Login.Children[3], "the profile page");
			var settings = DependencyContainer.Get<IAppSettings>();
			var user = TestApp.User(phone);
			// Verifying the code saves the user id, token and number before the profile is filled.
			Assert.Equal(user.Id, settings.UserId);
			Assert.False(string.IsNullOrEmpty(settings.UserAuthToken));
			Assert.Equal(phone, settings.UserPhoneNumber);

			TestApp.Invoke(() =>
			{
				var entries = TestApp.Descendants(Login.Children[3]).OfType<Entry>().ToList();
				entries[0].Text = "Dana";
				entries[1].Text = "Kim";
				// The first two entries are the first and last name.
				TestApp.Find<BirthdatePicker>(Login.Children[3]).Date = new DateTime(1990, 4, 2);
			});
			Click("FinishButton");

			TestApp.WaitFor(() => Application.Current.MainPage is MainPage, "the memberships screen");
			Assert.Equal("Dana", user.FirstName);
			Assert.Equal("Kim", user.LastName);
			Assert.Equal(new DateTime(1990, 4, 2), user.Birthday?.Date);

			// After a restart the saved login opens the memberships screen directly.
			PhoneHost.Start();
			Assert.IsType<MainPage>(TestApp.Invoke(() => Application.Current.MainPage));
		}

		[Fact]
		public void SignIn_InvalidNumber_AndWrongCode_ShowTheirAlerts()
		{
			TestApp.StartLoggedOut();

			// "12" is too short for a US number. The alert also shows the expected format from
			// GetExample("1"), and no code is sent.
			Enter(1, "12");
			TestApp.WaitFor(() => TestApp.LastAlert()?.Contains(Strings.Error_InvalidPhoneNumber) == true, "the invalid number alert");
			Assert.Contains(string.Format(Strings.Error_InvalidPhoneNumberExpectedFormat, WhiteLabel.Shared.Util.PhoneNumberUtil.GetExample("1")), TestApp.LastAlert());
			Assert.Null(PhoneHost.LastCode("112"));
			Assert.Equal(Login.Children[1], TestApp.Invoke(() => Login.CurrentPage));

			var phone = TestApp.NewPhoneNumber();
			Enter(1, phone);
			TestApp.WaitFor(() => Login.CurrentPage == Login.Children[2], "the code page");

			Click("VerificationCodeContinueButton");
			TestApp.WaitFor(() => TestApp.LastAlert()?.EndsWith(Strings.Error_VerificationCodeNotEntered) == true, "the empty code alert");

			// Picks a code that differs from the one sent.
			var wrong = PhoneHost.LastCode("1" + phone) == "0000" ? "1111" : "0000";
			Enter(2, wrong);
			TestApp.WaitFor(() => TestApp.LastAlert()?.EndsWith(Strings.Error_InvalidVerificationCode) == true, "the wrong code alert");
			Assert.Equal(Login.Children[2], TestApp.Invoke(() => Login.CurrentPage));

			// "Change phone number" goes back to the first page.
			TestApp.Invoke(() => TestApp.Descendants(Login.Children[2]).OfType<Button>().Last().SendClicked());
			TestApp.WaitFor(() => Login.CurrentPage == Login.Children[1], "the phone number page");
		}
	}
}
