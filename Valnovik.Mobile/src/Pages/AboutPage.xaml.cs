/*
 * Shows the app version and opens the legal page, which is pushed onto this page's navigation
 * stack.
 */
using System;
using Valnovik.Mobile.PlatformServices;
using Valnovik.Mobile.Resources;
using Xamarin.Forms;

namespace Valnovik.Mobile.Pages
{
	public partial class AboutPage : ContentPage
	{
		public AboutPage()
		{
			InitializeComponent();

			// The IApplication service supplies the version string, which is placed into the
			// About_Version format.
			VersionLabel.Text = string.Format(Strings.About_Version, DependencyService.Get<IApplication>().GetVersion());
			NavigationPage.SetBackButtonTitle(this, string.Empty);
		}

		void OnLegalClicked(object sender, EventArgs e)
		{
			Navigation.PushAsync(new LegalPage());
		}
	}
}
