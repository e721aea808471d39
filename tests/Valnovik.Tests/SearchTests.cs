/*
 * Opens the search page from the memberships toolbar, choosing by name or nearby on its action
 * sheet. It then checks joining a merchant and the nearby list. A join is confirmed in three
 * places: the server's user record, the local repository and the list view model. The nearby tests
 * set VALNOVIK_LOCATION, and one also sets a culture with a comma decimal separator; both are
 * restored in finally.
 */
using System;
using System.Globalization;
using System.Linq;
using Valnovik.Mobile;
using Valnovik.Mobile.Data;
using Valnovik.Mobile.Pages;
using Valnovik.Mobile.Resources;
using Valnovik.Mobile.ViewModels;
using Valnovik.Mobile.Views;
using Valnovik.Phone;
using Xamarin.Forms;
using Xunit;

namespace Valnovik.Tests
{
	public class SearchTests
	{
		/// <summary>
		/// The sheet answer is set before the first toolbar item is activated, which raises the
		/// sheet. Returns the search page that ends up on top.
		/// </summary>
		static SearchPage OpenSearch(string choice)
		{
			PhoneHost.Answer(choice);
			TestApp.Activate(TestApp.Invoke(() => TestApp.Memberships.ToolbarItems[0]));
			TestApp.WaitFor(() => TestApp.TopPage() is SearchPage, "the search page");
			return TestApp.Invoke(() => (SearchPage)TestApp.TopPage());
		}

		static SearchViewModel ViewModel(SearchPage page) => (SearchViewModel)page.BindingContext;

		[Fact]
		public void JoinByName_StoresTheMembership_InTheApi_Sqlite_AndTheList()
		{
			TestApp.StartSignedIn(out var phone);
			var page = OpenSearch(Strings.Memberships_AddActionSheet_ByName);

			TestApp.Invoke(() =>
			{
				var bar = TestApp.Find<SearchBar>(page);
				bar.Text = "taproom";
				((ISearchBarController)bar).OnSearchButtonPressed();
			});
			// Exactly one merchant matches "taproom".
			TestApp.WaitFor(() => ViewModel(page).Results.Count == 1, "the results");

			// The first result is tapped, and the detail title confirms it is Owyhee Taproom.
			TestApp.Invoke(() => TestApp.Find<ListView>(page).NotifyRowTapped(0, null));
			TestApp.WaitFor(() => TestApp.TopPage() is SearchResultDetailPage detail && detail.Title == "Owyhee Taproom", "the merchant detail");
			var detailPage = TestApp.Invoke(() => TestApp.TopPage());
			var map = TestApp.Invoke(() => TestApp.Find<CustomMap>(detailPage));
			// The map gets one pin for the merchant and a visible region.
			TestApp.WaitFor(() => map.Pins.Count == 1, "the map pin");
			Assert.NotNull(map.VisibleRegion);

			TestApp.Click(detailPage, Strings.SearchResultDetail_Add);
			TestApp.WaitFor(() => TestApp.TopPage() == page, "the detail page to close");
			// Merchant 3 is now held by the server and by the local repository, and is then
			// awaited in the list.
			Assert.True(TestApp.User(phone).Memberships.ContainsKey(3));
			Assert.NotNull(DependencyContainer.Get<IMembershipRepository>().FindMembershipAsync(3).GetAwaiter().GetResult());
			TestApp.WaitFor(() => TestApp.MembershipsViewModel.Memberships.Any(m => m.Id == 3), "the new membership in the list");

			// The search page's first toolbar item closes the search modal.
			TestApp.Activate(TestApp.Invoke(() => page.ToolbarItems.First()));
			TestApp.WaitFor(() => Application.Current.MainPage.Navigation.ModalStack.Count == 0, "the search to close");
		}

		[Fact]
		public void Nearby_WithoutLocation_ShowsItsAlert()
		{
			TestApp.StartSignedIn(out _);
			OpenSearch(Strings.Memberships_AddActionSheet_Nearby);
			// VALNOVIK_LOCATION is unset here because Init cleared it and the other nearby test
			// clears it in finally, so the location alert shows.
			TestApp.WaitFor(() => TestApp.LastAlert()?.EndsWith(Strings.Error_LocationUnavailable) == true, "the location alert");
		}

		[Fact]
		public void Nearby_WithLocation_ListsMerchantsWithin25Km_NearestFirst()
		{
			TestApp.StartSignedIn(out _);
			Environment.SetEnvironmentVariable("VALNOVIK_LOCATION", "43.6150,-116.2023");
			// A phone whose language writes "43,615": the request still carries "43.615".
			var comma = (CultureInfo)CultureInfo.InvariantCulture.Clone();
			comma.NumberFormat.NumberDecimalSeparator = ",";
			var uiCulture = TestApp.Invoke(() => CultureInfo.CurrentCulture);
			CultureInfo.DefaultThreadCurrentCulture = comma;
			TestApp.Invoke(() => CultureInfo.CurrentCulture = comma);
			try
			{
				var page = OpenSearch(Strings.Memberships_AddActionSheet_Nearby);
				TestApp.WaitFor(() => ViewModel(page).Results.Count > 0, "the results");

				var results = TestApp.Invoke(() => ViewModel(page).Results.ToList());
				// All three merchants fall within range and come back nearest first.
				Assert.Equal(new[] { 1, 2, 3 }, results.Select(m => m.MerchantId).ToArray());
				Assert.True(results[0].Distance < results[1].Distance && results[1].Distance < results[2].Distance);
				// The nearest distance formats as 0.3 mi under the invariant culture.
				Assert.Equal("0.3 mi", new DistanceConverter().Convert(results[0].Distance, typeof(string), null, CultureInfo.InvariantCulture));
			}
			finally
			{
				Environment.SetEnvironmentVariable("VALNOVIK_LOCATION", null);
				CultureInfo.DefaultThreadCurrentCulture = null;
				TestApp.Invoke(() => CultureInfo.CurrentCulture = uiCulture);
			}
		}
	}
}
