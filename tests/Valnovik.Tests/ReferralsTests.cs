/*
 * Exercises the referrals tab of a membership detail. It covers choosing friends from an address
 * book and sending referrals to the API server. It also covers a referral programme added on the
 * server after the page opened, and the alerts for an empty message and for no address book. The
 * address book is a JSON file in the phone's data folder, named by VALNOVIK_CONTACTS for the
 * length of one test only. What reached the server is read back from TestApp.State.Referrals.
 */
using System;
using System.IO;
using System.Linq;
using Valnovik.Mobile.Pages;
using Valnovik.Mobile.Resources;
using Valnovik.Mobile.ViewModels;
using Valnovik.Mobile.Views;
using Valnovik.Phone;
using WhiteLabel.Shared.DTOs;
using Xamarin.Forms;
using Xunit;

namespace Valnovik.Tests
{
	public class ReferralsTests
	{
		/// <summary>
		/// Ann has one mobile number, Bo a two-digit home number and a mobile, and Cy only a
		/// three-digit work number, so Cy's is the invalid pick.
		/// </summary>
		const string AddressBook = @"[
			{ ""id"": 1, ""firstName"": ""Ann"", ""lastName"": ""Lee"", ""numbers"": [ { ""label"": ""mobile"", ""value"": ""(208) 555-1101"" } ] },
			{ ""id"": 2, ""firstName"": ""Bo"", ""lastName"": ""Diaz"", ""numbers"": [ { ""label"": ""home"", ""value"": ""12"" }, { ""label"": ""mobile"", ""value"": ""+1 208-555-1188"" } ] },
			{ ""id"": 3, ""firstName"": ""Cy"", ""lastName"": ""Moss"", ""numbers"": [ { ""label"": ""work"", ""value"": ""555"" } ] }
		]";

		/// <summary>
		/// Signs in with one merchant, opens row 0 of group 0, and returns the first ReferralsView
		/// below the detail together with its view model, read on the UI thread.
		/// </summary>
		static ReferralsView OpenReferTab(int merchantId, out ReferralsViewModel viewModel)
		{
			TestApp.StartSignedIn(out _, merchantId);
			var page = TestApp.OpenDetail(0, 0);
			var view = TestApp.Invoke(() => TestApp.Find<ReferralsView>(page));
			viewModel = TestApp.Invoke(() => (ReferralsViewModel)view.BindingContext);
			return view;
		}

		static void WithAddressBook(Action test)
		{
			// The file is written before OpenReferTab starts the app.
			var file = Path.Combine(PhoneHost.DataFolder, "contacts.json");
			Directory.CreateDirectory(PhoneHost.DataFolder);
			File.WriteAllText(file, AddressBook);
			Environment.SetEnvironmentVariable("VALNOVIK_CONTACTS", file);
			try
			{
				test();
			}
			finally
			{
				// Cleared in finally so later tests run without an address book; the
				// ChooseFriends_WithoutAnAddressBook test depends on that.
				Environment.SetEnvironmentVariable("VALNOVIK_CONTACTS", null);
			}
		}

		[Fact]
		public void Send_ReachesTheApi_WithOnlyTheValidNumbers()
		{
			// Init runs first, before WithAddressBook writes into PhoneHost.DataFolder.
			TestApp.Init();
			WithAddressBook(() =>
			{
				var view = OpenReferTab(1, out var viewModel);
				Assert.True(TestApp.Invoke(() => viewModel.HasReferralProgram));
				Assert.Contains("Basque Bean Café", TestApp.Invoke(() => viewModel.Message));
				// The message carries the merchant's name and a link path ending in merchant id 1.
				Assert.Contains("/r/1", TestApp.Invoke(() => viewModel.Message));

				TestApp.Invoke(() => view.FindByName<Button>("ChooseFriends").SendClicked());
				TestApp.WaitFor(() => TestApp.TopPage() is ContactPickerPage, "the contact picker");
				var picker = TestApp.Invoke(() => (ContactPickerPage)TestApp.TopPage());
				var list = TestApp.Invoke(() => TestApp.Find<ListView>(picker));
				// ItemsSource holds one group per letter; the three contacts start with three
				// different letters.
				TestApp.WaitFor(() => ((System.Collections.IList)list.ItemsSource).Count == 3, "the address book, grouped by letter");

				// One number: selected at once. Two: the action sheet asks which one.
				TestApp.Invoke(() => list.NotifyRowTapped(0, 0, null));
				PhoneHost.Answer("mobile - +1 208-555-1188");
				TestApp.Invoke(() => list.NotifyRowTapped(1, 0, null));
				TestApp.Invoke(() => list.NotifyRowTapped(2, 0, null));
				TestApp.WaitFor(() => ((ContactPickerViewModel)picker.BindingContext).GetSelectedContacts().Count == 3, "three friends chosen");

				TestApp.Done();
				TestApp.WaitFor(() => viewModel.Friends.Count == 3, "the friends handed to the view");
				// The button shows how many friends came back from the picker.
				TestApp.WaitFor(() => view.FindByName<Button>("ChooseFriends").Text == string.Format(Strings.Referrals_FriendCountFormat, "3 friends"), "the button's count");
				TestApp.WaitFor(() => Application.Current.MainPage.Navigation.ModalStack.Count == 0, "the picker to close");
				Assert.IsType<MembershipDetailPage>(TestApp.Invoke(() => TestApp.TopPage()));

				// Cy's number is not valid: the member is asked, and goes on.
				PhoneHost.Answer(Strings.Common_Continue);
				TestApp.Invoke(() => view.FindByName<Button>("SendButton").SendClicked());
				TestApp.WaitFor(() => TestApp.LastAlert()?.EndsWith(Strings.Alert_ReferralsSent) == true, "the done alert");

				var sent = TestApp.State.Referrals.Last().Payload;
				// Only Ann's and Bo's mobile numbers reach the API, as digits with country code 1.
				// Cy's 555 is dropped, and Bo's home number was never chosen.
				Assert.Equal(new[] { "2085551101", "2085551188" }, sent.PhoneNumbers.Select(m => m.Number).ToArray());
				Assert.All(sent.PhoneNumbers, m => Assert.Equal("1", m.CountryCode));
				// From is the first name StartSignedIn saved, "Test".
				Assert.Equal("Test", sent.From);
				Assert.Contains("/r/1", sent.Message);
				// A successful send empties the chosen friends.
				Assert.Empty(TestApp.Invoke(() => viewModel.Friends.ToList()));
			});
		}

		[Fact]
		public void AProgrammeStartedLater_ShowsAfterPullToRefresh()
		{
			TestApp.Init();
			var view = OpenReferTab(3, out var viewModel);
			Assert.False(TestApp.Invoke(() => viewModel.HasReferralProgram));

			// Merchant 3 gains a programme under the store's lock only after its tab loaded
			// without one. The finally block removes it so other tests see merchant 3 as before.
			var merchant = TestApp.State.FindMerchant(3);
			lock (TestApp.State.Sync)
				merchant.ReferralIncentives = new ReferralIncentives { MyOffer = "10 points a friend", TheirOffer = "A free pint" };
			try
			{
				var page = TestApp.Invoke(() => TestApp.TopPage());
				// The page's pull-to-refresh command reloads the offers.
				TestApp.Invoke(() => page.FindByName<Refractored.XamForms.PullToRefresh.PullToRefreshLayout>("RefreshLayout").RefreshCommand.Execute(null));
				TestApp.WaitFor(() => viewModel.MyOffer == "10 points a friend", "the offers");
				Assert.True(TestApp.Invoke(() => viewModel.HasReferralProgram));
			}
			finally
			{
				lock (TestApp.State.Sync)
					merchant.ReferralIncentives = null;
			}
		}

		[Fact]
		public void Send_WithAnEmptyMessage_ShowsItsAlert_AndSendsNothing()
		{
			TestApp.Init();
			var view = OpenReferTab(2, out var viewModel);
			// The referral count before the send shows that nothing was added.
			var referrals = TestApp.State.Referrals.Count;

			TestApp.Invoke(() => viewModel.Message = "");
			TestApp.Invoke(() => view.FindByName<Button>("SendButton").SendClicked());

			TestApp.WaitFor(() => TestApp.LastAlert()?.EndsWith(Strings.Alert_ReferralsMessageEmpty) == true, "the empty message alert");
			Assert.Equal(referrals, TestApp.State.Referrals.Count);
		}

		[Fact]
		public void ChooseFriends_WithoutAnAddressBook_ShowsItsAlert()
		{
			TestApp.Init();
			var view = OpenReferTab(1, out _);

			TestApp.Invoke(() => view.FindByName<Button>("ChooseFriends").SendClicked());

			TestApp.WaitFor(() => TestApp.LastAlert()?.EndsWith(Strings.Error_ContactsNotAccessible) == true, "the contacts alert");
			// No picker modal was pushed.
			Assert.Empty(TestApp.Invoke(() => Application.Current.MainPage.Navigation.ModalStack));
		}
	}
}
