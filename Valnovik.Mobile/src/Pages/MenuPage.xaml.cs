/*
 * Handles taps on menu items: three of them open a page modally, one opens a mail link for help,
 * and one logs out. Each action after the first three is then reported through Metrics.
 */
using System;
using Valnovik.Mobile.Extensions;
using Valnovik.Mobile.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Valnovik.Mobile.Pages
{
	public partial class MenuPage : ContentPage
	{
		public MenuPage()
		{
			InitializeComponent();
		}
		
		void OnNotificationsTapped(object sender, EventArgs e)
		{
			PushModal(new NotificationsPage());
		}

		void OnSettingsTapped(object sender, EventArgs e)
		{
			PushModal(new SettingsPage());
		}

		void OnAboutTapped(object sender, EventArgs e)
		{
			PushModal(new AboutPage());
		}

		void OnGetHelpTapped(object sender, EventArgs e)
		{
			Device.OpenUri(new Uri("mailto:support@helpdesk.example"));
			Metrics.ReportEvent("Menu: got help");
		}

		void OnSignOutTapped(object sender, EventArgs e)
		{
			App.Current.LogOut();
			Metrics.ReportEvent("Menu: signed out");
		}

		void PushModal(Page rootPage)
		{
			// The task from PushModalAsync is not awaited, so the tap handler returns before the
			// modal has finished appearing.
			Navigation.PushModalAsync(rootPage.AsNavigationModal());
		}
	}
}
