/*
 * Builds the search screen in code. A search bar is bound two-way to SearchText and wired to
 * SearchCommand. A recycling results list is bound to Results, with pull-to-refresh, over an empty
 * message and a busy indicator. Every binding names a SearchViewModel member and resolves against
 * the binding context that the subclass sets. Tapping a row pushes that merchant's detail page.
 * Close pops the modal, and the finalizer releases _viewModel.
 */
using Valnovik.Mobile.Resources;
using Valnovik.Mobile.ViewModels;
using Valnovik.Mobile.Views;
using WhiteLabel.Shared.DTOs;
using Xamarin.Forms;

namespace Valnovik.Mobile.Pages
{
	/// <summary>
	/// Base of the merchant search pages: an optional search bar over a list of results. Subclasses
	/// set _viewModel and the binding context, and put a "DistanceConverter" in Resources.
	/// </summary>
	public class SearchPage : ContentPage
	{
		/// <summary>
		/// Set by the subclass. If it is still null, Release does nothing, because the IDisposable
		/// cast yields null.
		/// </summary>
		protected SearchViewModel _viewModel;

		readonly SearchBar _searchBar;
		readonly ListView _resultsList;

		/// <summary>
		/// Hiding the bar leaves only the results grid in the page.
		/// </summary>
		public bool IsSearchBarVisible
		{
			get { return _searchBar.IsVisible; }
			set { _searchBar.IsVisible = value; }
		}

		public bool IsPullToRefreshEnabled
		{
			get { return _resultsList.IsPullToRefreshEnabled; }
			set { _resultsList.IsPullToRefreshEnabled = value; }
		}

		public SearchPage()
		{
			_searchBar = new SearchBar();
			_searchBar.SetBinding(SearchBar.TextProperty, nameof(SearchViewModel.SearchText), BindingMode.TwoWay);
			_searchBar.SetBinding(SearchBar.SearchCommandProperty, nameof(SearchViewModel.SearchCommand));
			// The search itself runs through the SearchCommand binding. Unfocusing afterwards
			// closes the on-screen keyboard.
			_searchBar.SearchButtonPressed += (sender, e) => _searchBar.Unfocus();

			// RecycleElement reuses cells for other rows, so each cell gets its content only
			// through bindings, as CreateResultCell does.
			_resultsList = new ListView(ListViewCachingStrategy.RecycleElement)
			{
				HasUnevenRows = true,
				SelectionMode = ListViewSelectionMode.None,
				// The cells are built when rows are shown, after the subclass has filled Resources.
				ItemTemplate = new DataTemplate(CreateResultCell)
			};
			_resultsList.SetBinding(ListView.ItemsSourceProperty, nameof(SearchViewModel.Results));
			_resultsList.SetBinding(ListView.RefreshCommandProperty, nameof(SearchViewModel.RefreshCommand));
			// OneWay, so the list setting IsRefreshing on itself when pulled is not written back
			// to the view model.
			_resultsList.SetBinding(ListView.IsRefreshingProperty, nameof(SearchViewModel.IsRefreshing), BindingMode.OneWay);
			_resultsList.ItemTapped += OnItemTapped;

			var emptyLabel = new Label
			{
				Text = Strings.Search_Empty,
				Margin = new Thickness(15, 50),
				Opacity = 0.5,
				FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
				HorizontalTextAlignment = TextAlignment.Center,
				VerticalOptions = LayoutOptions.Start
			};
			// This label is the grid's first child, so it is drawn beneath the list.
			emptyLabel.SetBinding(IsVisibleProperty, nameof(SearchViewModel.IsEmpty));

			var activityIndicator = new ActivityIndicator { Margin = new Thickness(15), VerticalOptions = LayoutOptions.Start };
			// Binding IsVisible as well as IsRunning hides the spinner when idle, instead of only
			// stopping it.
			activityIndicator.SetBinding(ActivityIndicator.IsRunningProperty, nameof(SearchViewModel.IsBusy));
			activityIndicator.SetBinding(IsVisibleProperty, nameof(SearchViewModel.IsBusy));

			// The list keeps its transparent background over the empty message, so it can still be
			// pulled to refresh when there are no results.
			var results = new Grid { VerticalOptions = LayoutOptions.FillAndExpand, Children = { emptyLabel, _resultsList, activityIndicator } };

			// The search bar sits on top, and the results grid fills the remaining height.
			Content = new StackLayout { Spacing = 0, Children = { _searchBar, results } };

			// Opened as the root of a bare modal NavigationPage, so the page closes itself.
			ToolbarItems.Add(new ToolbarItem(Strings.Common_Close, null, async () => await Navigation.PopModalAsync()));
			NavigationPage.SetBackButtonTitle(this, string.Empty);
		}

		~SearchPage()
		{
			// Disposing the view model cancels its pending requests once the page is collected.
			DependencyContainer.Release(_viewModel);
		}

		ViewCell CreateResultCell()
		{
			var logo = new Logo { WidthRequest = 50, HeightRequest = 50, VerticalOptions = LayoutOptions.Center };
			logo.SetBinding(Image.SourceProperty, nameof(MerchantSearchResult.LogoUrl));

			var name = new Label { LineBreakMode = LineBreakMode.TailTruncation };
			name.SetDynamicResource(Label.FontFamilyProperty, "BoldFont");
			name.SetBinding(Label.TextProperty, nameof(MerchantSearchResult.MerchantName));

			var address = new Label { FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)), LineBreakMode = LineBreakMode.TailTruncation };
			address.SetDynamicResource(Label.TextColorProperty, "SecondaryTextColor");
			address.SetBinding(Label.TextProperty, nameof(MerchantSearchResult.Address));

			var distance = new Label { FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)), VerticalOptions = LayoutOptions.Center };
			distance.SetDynamicResource(Label.TextColorProperty, "SecondaryTextColor");
			// The lookup runs for each new cell. If the resource is missing or is not a converter,
			// a default DistanceConverter is used, giving text such as "0.3 mi".
			Resources.TryGetValue("DistanceConverter", out var converter);
			distance.SetBinding(Label.TextProperty, nameof(MerchantSearchResult.Distance), converter: converter as IValueConverter ?? new DistanceConverter());

			var grid = new Grid
			{
				Padding = new Thickness(15, 8),
				ColumnSpacing = 15,
				RowSpacing = 3,
				ColumnDefinitions =
				{
					new ColumnDefinition { Width = GridLength.Auto },
					new ColumnDefinition { Width = GridLength.Star },
					new ColumnDefinition { Width = GridLength.Auto }
				},
				RowDefinitions =
				{
					new RowDefinition { Height = GridLength.Auto },
					new RowDefinition { Height = GridLength.Auto }
				}
			};
			// The arguments are left, right, top, bottom. The logo spans column 0 over both rows,
			// name and address stack in column 1, and distance spans column 2 over both rows.
			grid.Children.Add(logo, 0, 1, 0, 2);
			grid.Children.Add(name, 1, 0);
			grid.Children.Add(address, 1, 1);
			grid.Children.Add(distance, 2, 3, 0, 2);

			return new ViewCell { View = grid };
		}

		void OnItemTapped(object sender, ItemTappedEventArgs e)
		{
			var result = (MerchantSearchResult)e.Item;
			// Only the MerchantId of the tapped result is passed on, and the push is not awaited.
			Navigation.PushAsync(new SearchResultDetailPage(result.MerchantId));
		}
	}
}
