/*
 * Drives a membership's detail page: refreshing the point balance, cancelling the membership,
 * opening the rewards leaderboard and opening an offer's popup. Server-side changes are made
 * through IApiClient from the test thread, and the tests then wait for the tabs, the memberships
 * list and the repository to show them. Views are read inside TestApp.Invoke, and every result
 * that comes later is awaited with TestApp.WaitFor.
 */
using System.Linq;
using Valnovik.Mobile;
using Valnovik.Mobile.Data;
using Valnovik.Mobile.Net;
using Valnovik.Mobile.Pages;
using Valnovik.Mobile.Resources;
using Valnovik.Mobile.ViewModels;
using Valnovik.Mobile.Views;
using Valnovik.Phone;
using Xamarin.Forms;
using Xunit;

namespace Valnovik.Tests
{
	public class MembershipDetailTests
	{
		/// <summary>
		/// Looks up the tab view of type T within the detail page, reading the view tree inside
		/// TestApp.Invoke.
		/// </summary>
		static T Tab<T>(MembershipDetailPage page) where T : View
		{
			return TestApp.Invoke(() => TestApp.Find<T>(page));
		}

		[Fact]
		public void PullToRefresh_BringsTheNewPointBalance_IntoTheListAndTheRewardsTab()
		{
			TestApp.StartSignedIn(out _, 1);
			var page = TestApp.OpenDetail(0, 0);
			var rewards = (RewardsViewModel)TestApp.Invoke(() => Tab<RewardsView>(page).BindingContext);
			// The balance starts at 0, so the 25 expected later comes from the single claim below.
			Assert.Equal(0, TestApp.Invoke(() => rewards.PointBalance));

			// A page shown over the detail and closed again leaves its tabs listening.
			TestApp.Tap(TestApp.Invoke(() => TestApp.Descendants(Tab<RewardsView>(page)).OfType<StackLayout>().Last(m => m.GestureRecognizers.Count > 0)));
			TestApp.WaitFor(() => TestApp.TopPage() is RewardsLeaderboardPage, "the leaderboard");
			// Pressing back returns to the detail page, after which the refresh below checks that
			// the tabs still update.
			TestApp.Invoke(() => Application.Current.MainPage.SendBackButtonPressed());
			TestApp.WaitFor(() => TestApp.TopPage() == page, "the detail again");
			// While the detail is on top the main page's gesture is off; the cancel test sees it
			// on again once the list is back.
			Assert.False(TestApp.Invoke(() => TestApp.Main.IsGestureEnabled));

			// The member earns points at the merchant, then pulls to refresh.
			DependencyContainer.Get<IApiClient>().ClaimPointsFromQrAsync("QR-COFFEE-25").GetAwaiter().GetResult();
			// The claim goes straight to the API, so the page knows nothing of it until the pull,
			// made here by executing the layout's RefreshCommand inside TestApp.Invoke.
			TestApp.Invoke(() => page.FindByName<Refractored.XamForms.PullToRefresh.PullToRefreshLayout>("RefreshLayout").RefreshCommand.Execute(null));

			// The refreshed balance has to reach the rewards tab, the memberships list and the
			// local repository; the first two are waited for, as they update after the command
			// returns.
			TestApp.WaitFor(() => rewards.PointBalance == 25, "the rewards tab's balance");
			TestApp.WaitFor(() => TestApp.MembershipsViewModel.Memberships[0].Membership.Rewards.PointBalance == 25, "the list's balance");
			Assert.Equal(25, DependencyContainer.Get<IMembershipRepository>().FindMembershipAsync(1).GetAwaiter().GetResult().Rewards.PointBalance);
		}

		[Fact]
		public void Cancel_RemovesTheMembership_FromTheApi_Sqlite_AndTheList()
		{
			TestApp.StartSignedIn(out var phone, 2);
			var page = TestApp.OpenDetail(0, 0);

			// The first toolbar item of the detail page is the one that cancels the membership.
			TestApp.Activate(TestApp.Invoke(() => page.ToolbarItems.First()));

			// Cancelling leaves the detail page and returns to the memberships list.
			TestApp.WaitFor(() => TestApp.TopPage() is MembershipsPage, "the page to go back");
			Assert.True(TestApp.Invoke(() => TestApp.Main.IsGestureEnabled));
			// Membership 2 was the only one, so the list ends empty; the server's user record and
			// the repository are then checked for its removal.
			TestApp.WaitFor(() => TestApp.MembershipsViewModel.IsEmpty, "the empty list");
			Assert.False(TestApp.User(phone).Memberships.ContainsKey(2));
			Assert.Null(DependencyContainer.Get<IMembershipRepository>().FindMembershipAsync(2).GetAwaiter().GetResult());
		}

		[Fact]
		public void Leaderboard_ShowsAGapRow_AndTheMembersOwnRow()
		{
			TestApp.StartSignedIn(out _, 1);
			// Points are claimed before the page opens, so the rewards tab loads with a balance
			// and a leaderboard.
			DependencyContainer.Get<IApiClient>().ClaimPointsFromQrAsync("QR-COFFEE-25").GetAwaiter().GetResult();
			var page = TestApp.OpenDetail(0, 0);
			var rewardsView = Tab<RewardsView>(page);
			Assert.True(TestApp.Invoke(() => ((RewardsViewModel)rewardsView.BindingContext).HasLeaderboard));

			// The same tappable row as in the refresh test opens the leaderboard page.
			var leaderboardRow = TestApp.Invoke(() => TestApp.Descendants(rewardsView).OfType<StackLayout>().Last(m => m.GestureRecognizers.Count > 0));
			TestApp.Tap(leaderboardRow);
			TestApp.WaitFor(() => TestApp.TopPage() is RewardsLeaderboardPage, "the leaderboard");
			var leaderboard = TestApp.Invoke(() => TestApp.TopPage());

			// The member's own row arrives after the page is shown, so the test waits for it
			// before reading every label.
			TestApp.WaitFor(() => TestApp.Descendants(leaderboard).OfType<Label>().Any(m => m.Text == Strings.Rewards_Leaderboard_Me), "the member's own row");
			var texts = TestApp.Invoke(() => TestApp.Descendants(leaderboard).OfType<Label>().Select(m => m.Text).ToList());
			// Label order follows the screen: the rank header first, the '...' gap row before the
			// member's row, and the label right after the member's marker holding the 25 points
			// claimed above.
			Assert.Equal(Strings.Rewards_Leaderboard_Rank, texts[0]);
			Assert.Contains("...", texts);
			Assert.True(texts.IndexOf("...") < texts.IndexOf(Strings.Rewards_Leaderboard_Me));
			Assert.Equal("25", texts[texts.IndexOf(Strings.Rewards_Leaderboard_Me) + 1]);
		}

		[Fact]
		public void TappingAnOffer_OpensItsPopup()
		{
			TestApp.StartSignedIn(out _, 2);
			var page = TestApp.OpenDetail(0, 0);

			// Never-expiring offers come last.
			var offers = Tab<OffersView>(page);
			var items = TestApp.Invoke(() => TestApp.Descendants(offers).OfType<OfferItemView>().ToList());
			Assert.Equal(2, items.Count);
			Assert.Equal(Strings.Offers_NeverExpires, TestApp.Invoke(() => ((OfferItemViewModel)items[1].BindingContext).Expiration));

			// The offer's popup opens as a modal page, found at the top of the modal stack.
			TestApp.Tap(items[1]);
			TestApp.WaitFor(() => Application.Current.MainPage.Navigation.ModalStack.LastOrDefault() is OfferDetailPage, "the offer popup");
			var popup = TestApp.Invoke(() => Application.Current.MainPage.Navigation.ModalStack.Last());
			var offer = TestApp.Invoke(() => ((OfferItemViewModel)items[1].BindingContext).Offer);
			// Every Label text in the popup is collected; the offer's details and its
			// never-expires text must both be among them.
			var texts = TestApp.Invoke(() => TestApp.Descendants(popup).OfType<Label>().Select(m => m.Text).ToList());
			Assert.Contains(offer.Details, texts);
			Assert.Contains(Strings.Offers_NeverExpires, texts);
		}
	}
}
