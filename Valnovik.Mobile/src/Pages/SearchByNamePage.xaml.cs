using Valnovik.Mobile.ViewModels;
using Xamarin.Forms;

namespace Valnovik.Mobile.Pages
{
	public partial class SearchByNamePage : SearchPage
	{
		public SearchByNamePage()
		{
			InitializeComponent();
			// The property name handler must match the view model's constructor parameter it
			// fills.
			_viewModel = DependencyContainer.Get<SearchByNameViewModel>(new { handler = new PageViewModelHandler(this) });
			BindingContext = _viewModel;
			IsSearchBarVisible = true;
			IsPullToRefreshEnabled = false;
		}
	}
}
