/*
 * Wraps a page in a NavigationPage for modal display, with a Done button that notifies the page if
 * it implements INavigationModal and then pops the top modal.
 */
using System;
using Valnovik.Mobile.Resources;
using Valnovik.Mobile.Types;
using Xamarin.Forms;

namespace Valnovik.Mobile.Extensions
{
	public static class PageExtensions
	{
		public static Page AsNavigationModal(this Page page)
		{
			var navigationPage = new NavigationPage(page);

			Action exit = () =>
			{
				(page as INavigationModal)?.OnDone();
				App.Current.MainPage.Navigation.PopModalAsync();
			};

			navigationPage.ToolbarItems.Add(new ToolbarItem(Strings.Common_Done, null, exit));
			return navigationPage;
		}
	}
}
