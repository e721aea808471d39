/*
 * Binds the nearby-search page to its view model, hides the search bar, enables pull-to-refresh,
 * and runs a search once the page gains a parent.
 */
using Valnovik.Mobile.ViewModels;
using Xamarin.Forms;

namespace Valnovik.Mobile.Pages
{
	public partial class SearchNearbyPage : SearchPage
	{
		public SearchNearbyPage()
		{
			InitializeComponent();
			_viewModel = DependencyContainer.Get<SearchNearbyViewModel>(new { handler = new PageViewModelHandler(this) });
			BindingContext = _viewModel;
			IsSearchBarVisible = false;
			IsPullToRefreshEnabled = true;
		}

		protected override async void OnParentSet()
		{
			base.OnParentSet();
			// Skip the search when the page is detached and Parent becomes null.
			if (Parent != null)
			{
				await _viewModel.SearchAsync();
			}
		}
	}
}
