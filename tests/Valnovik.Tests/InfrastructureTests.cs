/*
 * Tests the plumbing under the pages: how DependencyContainer fills constructor parameters and
 * what Release does, how the Run helpers report failures, how offer expirations sort, and how the
 * API client handles errors, the auth token and query encoding. Container lookups for view models
 * run inside TestApp.Invoke, while the Run and API calls are awaited straight from the test.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Valnovik.Mobile;
using Valnovik.Mobile.Net;
using Valnovik.Mobile.Settings;
using Valnovik.Mobile.Types;
using Valnovik.Mobile.ViewModels;
using Valnovik.Phone;
using WhiteLabel.Shared.DTOs;
using Xamarin.Forms;
using Xunit;
using ApplicationException = Valnovik.Mobile.Types.ApplicationException;

namespace Valnovik.Tests
{
	public class InfrastructureTests
	{
		[Fact]
		public void DependencyContainer_FillsByName_AndByType_AndReleaseCancels()
		{
			TestApp.StartLoggedOut();
			var handler = TestApp.Invoke(() => new PageViewModelHandler(new ContentPage()));
			var @event = new Event { Id = 5, Title = "Tasting", Latitude = 1, Longitude = 2 };

			// The anonymous object's property names, handler and event, are matched to the view
			// model's parameters; latitude 1 and longitude 2 are enough for HasLocation to be
			// true.
			var byName = TestApp.Invoke(() => DependencyContainer.Get<EventDetailViewModel>(new { handler, @event }));
			Assert.Equal("Tasting", byName.Title);
			Assert.True(byName.HasLocation);

			// A PageViewModelHandler fills the IViewModelHandler parameter, and a membership the
			// MembershipData one.
			var membership = new MembershipData { MerchantId = 3, Rewards = new MembershipRewards { Items = new List<Reward>() } };
			// TypedParameter<T> matches by type instead, so the very same instance comes back as
			// Membership.
			var byType = TestApp.Invoke(() => DependencyContainer.Get<InfoViewModel>(new TypedParameter<MembershipData>(membership)));
			Assert.Same(membership, byType.Membership);
			var login = TestApp.Invoke(() => DependencyContainer.Get<LoginViewModel>(new TypedParameter<PageViewModelHandler>(handler)));
			Assert.Equal("US", login.CountryCode.RegionCode);

			// The token is taken before Release; Release cancels the token the view model handed
			// out, so work tied to it can end with the view model.
			var token = byName.GetCancellationToken();
			Assert.False(token.IsCancellationRequested);
			DependencyContainer.Release(byName);
			Assert.True(token.IsCancellationRequested);
		}

		[Fact]
		public async Task RunSafely_ShowsTheUsersMessage_OrTheGenericOne_AndReturnsFalse()
		{
			TestApp.StartLoggedOut();

			Assert.True(await Run.SafelyAsync(() => Task.CompletedTask));
			// An ApplicationException's message is shown to the user as it is, and the call gives
			// false instead of throwing.
			Assert.False(await Run.SafelyAsync(() => throw new ApplicationException("Out of coffee.")));
			Assert.EndsWith("|Out of coffee.", TestApp.LastAlert());
			// Any other exception shows the generic error text, so its own message never reaches
			// the alert.
			Assert.False(await Run.SafelyAsync(() => throw new InvalidOperationException("internal detail")));
			Assert.EndsWith("|" + Mobile.Resources.Strings.Error_Generic, TestApp.LastAlert());

			// The silent variant still gives false but adds no alert, which the unchanged alert
			// count shows.
			var alerts = PhoneHost.Alerts.Count;
			Assert.False(await Run.SafelyAndSilentlyAsync(() => throw new ApplicationException("quiet")));
			Assert.Equal(alerts, PhoneHost.Alerts.Count);
		}

		[Fact]
		public void OfferExpirationComparer_SoonestFirst_NeverExpiringLast()
		{
			var today = new DateTime(2026, 12, 13);
			var dates = new DateTime?[] { null, today.AddDays(3), null, today };

			// Traced: null, today+3, null, today sorts to today, today+3, then both nulls, since a
			// missing expiration counts as never expiring and goes after every date.
			var sorted = dates.OrderBy(m => m, new OfferExpirationComparer()).ToList();

			Assert.Equal(new DateTime?[] { today, today.AddDays(3), null, null }, sorted);
		}

		[Fact]
		public async Task ApiClient_ServerErrors_BearerToken_AndEncodedQueries()
		{
			TestApp.StartSignedIn(out _);
			var settings = DependencyContainer.Get<IAppSettings>();
			var api = DependencyContainer.Get<IApiClient>();

			// A failing call carries the server's message.
			var error = await Assert.ThrowsAsync<ApplicationException>(() => api.GetMembershipDataAsync(4));
			Assert.False(string.IsNullOrEmpty(error.Message));

			// The token is sent once there is one: without it the server refuses the call.
			var token = settings.UserAuthToken;
			// The token lives in IAppSettings; clearing it makes the next call go out without one,
			// and it is put back before the following calls.
			settings.UserAuthToken = null;
			await Assert.ThrowsAsync<ApplicationException>(() => api.GetAllMembershipDataAsync());
			settings.UserAuthToken = token;
			// With the token restored, the call succeeds, and the user signed in with no
			// memberships gets an empty list.
			Assert.Empty(await api.GetAllMembershipDataAsync());

			// "&" reaches the server as part of the value, not as a new parameter.
			var results = await api.SearchMerchantsByNameAsync("& Pints", null, null);
			// Sent unencoded, the & would cut the search value short and start a stray parameter;
			// encoded, exactly one merchant matches the whole text.
			Assert.Equal("Foothills Pizza & Pints", Assert.Single(results).MerchantName);
		}
	}
}
