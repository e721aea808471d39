using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Microsoft.AspNetCore.Builder;
using Valnovik.ApiServer;
using Valnovik.Mobile;
using Valnovik.Mobile.Data;
using Valnovik.Mobile.Net;
using Valnovik.Mobile.Pages;
using Valnovik.Mobile.ViewModels;
using Valnovik.Mobile.Views;
using Valnovik.Mobile.Settings;
using Valnovik.Phone;
using Xamarin.Forms;
using Xunit;

namespace Valnovik.Tests
{
	/// <summary>
	/// Starts the API stand-in once per run, points the app at it and at a data folder of its own,
	/// and starts the app on the phone stand-in the way the phone's start does.
	/// </summary>
	public static class TestApp
	{
		static readonly object Lock = new object();
		static int _nextNumber;

		public static string ApiUrl { get; private set; }
		public static WebApplication Server { get; private set; }
		public static Store State => ApiServer.Server.State;

		public static void Init()
		{
			lock (Lock)
			{
				if (ApiUrl != null)
					return;

				var data = Path.Combine(Path.GetTempPath(), "valnovik-tests-" + Guid.NewGuid().ToString("N"));
				Directory.CreateDirectory(data);
				Environment.SetEnvironmentVariable("VALNOVIK_DATA", data);
				Environment.SetEnvironmentVariable("VALNOVIK_LOCATION", null);
				Environment.SetEnvironmentVariable("VALNOVIK_CONTACTS", null);

				var listener = new TcpListener(IPAddress.Loopback, 0);
				listener.Start();
				var port = ((IPEndPoint)listener.LocalEndpoint).Port;
				listener.Stop();

				ApiUrl = $"http://127.0.0.1:{port}";
				Environment.SetEnvironmentVariable("VALNOVIK_API_URL", ApiUrl + "/api/customer/");
				Server = ApiServer.Server.StartAsync(ApiUrl).GetAwaiter().GetResult();

				// The first start sets the phone's platform up.
				PhoneHost.Start();
			}
		}

		public static void StopServer()
		{
			Server.StopAsync().GetAwaiter().GetResult();
		}

		public static void RestartServer()
		{
			Server = ApiServer.Server.StartAsync(ApiUrl).GetAwaiter().GetResult();
		}

		/// <summary>
		/// A US number no other test has used.
		/// </summary>
		public static string NewPhoneNumber()
		{
			lock (Lock)
				return $"2085551{(100 + _nextNumber++ % 900):D3}";
		}

		/// <summary>
		/// Starts the app logged out, with the phone's records and the local data emptied.
		/// </summary>
		public static App StartLoggedOut()
		{
			Init();
			PhoneHost.Reset();
			DependencyContainer.Get<IAppSettings>().Reset();
			DataStore.Reset().GetAwaiter().GetResult();
			return PhoneHost.Start();
		}

		/// <summary>
		/// Registers a new user through the app's ApiClient, saves the login as sign-in does and
		/// starts the app on its memberships screen.
		/// </summary>
		public static App StartSignedIn(out string phoneNumber, params int[] merchantIds)
		{
			Init();
			PhoneHost.Reset();
			phoneNumber = NewPhoneNumber();
			var settings = DependencyContainer.Get<IAppSettings>();
			settings.Reset();
			DataStore.Reset().GetAwaiter().GetResult();

			var result = DependencyContainer.Get<IApiClient>().RegisterAsync("1", phoneNumber, "test").GetAwaiter().GetResult();
			settings.UserCountryCode = "1";
			settings.UserPhoneNumber = phoneNumber;
			settings.UserId = result.UserId;
			settings.UserAuthToken = result.AuthToken;
			settings.UserFirstName = "Test";
			Join(merchantIds);

			return PhoneHost.Start();
		}

		public static User User(string phoneNumber) => State.FindUser("1", phoneNumber);

		public static void Join(params int[] merchantIds)
		{
			var api = DependencyContainer.Get<IApiClient>();
			foreach (var id in merchantIds)
				api.AddMembershipAsync(id).GetAwaiter().GetResult();
		}

		public static void WaitFor(Func<bool> condition, string what, int timeoutMs = 10000)
		{
			Assert.True(PhoneHost.WaitFor(condition, timeoutMs), "Timed out waiting for " + what);
		}

		public static T Invoke<T>(Func<T> func) => PhoneHost.Invoke(func);

		public static void Invoke(Action action) => PhoneHost.Invoke(action);

		/// <summary>
		/// The elements below root, depth first, as the layout holds them.
		/// </summary>
		public static IEnumerable<Element> Descendants(Element root)
		{
			foreach (var child in ((IElementController)root).LogicalChildren)
			{
				yield return child;
				foreach (var grandChild in Descendants(child))
					yield return grandChild;
			}
		}

		public static T Find<T>(Element root, Func<T, bool> match = null) where T : Element
		{
			return Descendants(root).OfType<T>().FirstOrDefault(m => match == null || match(m));
		}

		public static Page TopPage()
		{
			var main = Application.Current.MainPage;
			var modal = main.Navigation.ModalStack.LastOrDefault();
			var page = modal ?? (main is MasterDetailPage md ? md.Detail : main);
			return page is NavigationPage nav ? nav.CurrentPage : page;
		}

		public static string LastAlert()
		{
			lock (PhoneHost.Alerts)
				return PhoneHost.Alerts.LastOrDefault();
		}

		public static MainPage Main => (MainPage)Application.Current.MainPage;

		public static MembershipsPage Memberships => (MembershipsPage)((NavigationPage)Main.Detail).RootPage;

		public static MembershipsViewModel MembershipsViewModel => (MembershipsViewModel)Memberships.BindingContext;

		/// <summary>
		/// Taps the view's first tap gesture recognizer, as the user's finger would.
		/// </summary>
		public static void Tap(View view)
		{
			Invoke(() => view.GestureRecognizers.OfType<TapGestureRecognizer>().First().SendTapped(view));
		}

		/// <summary>
		/// Taps a menu item in the main page's menu.
		/// </summary>
		public static void OpenMenu(string text)
		{
			var item = Invoke(() => Find<MenuItemView>(Main.Master, m => m.Text == text));
			Tap(item);
		}

		/// <summary>
		/// Taps row "row" of membership "group" in the memberships list and waits for the detail.
		/// </summary>
		public static MembershipDetailPage OpenDetail(int group, int row)
		{
			WaitFor(() => MembershipsViewModel.Memberships.Count > group, "the memberships");
			Invoke(() => Memberships.FindByName<ListView>("MembershipsList").NotifyRowTapped(group, row, null));
			WaitFor(() => TopPage() is MembershipDetailPage, "the membership detail");
			return Invoke(() => (MembershipDetailPage)TopPage());
		}

		public static void Click(Element root, string text)
		{
			Invoke(() => Find<Button>(root, m => m.Text == text).SendClicked());
		}

		public static void Activate(ToolbarItem item) => Invoke(() => ((IMenuItemController)item).Activate());

		/// <summary>
		/// The Done button of the modal on top (AsNavigationModal).
		/// </summary>
		public static void Done() => Activate(Invoke(() => Application.Current.MainPage.Navigation.ModalStack.Last().ToolbarItems.First()));
	}
}
