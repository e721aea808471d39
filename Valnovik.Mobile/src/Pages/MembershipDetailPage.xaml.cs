/*
 * Shows one membership's details with a parallax header and five tabs. The constructor resolves
 * the view model and stores the starting tab index. Scrolling drives Parallax, which shrinks,
 * fades and shifts the header logo. The tabs are built on the first size allocation because
 * InitTabs needs the page Width, and InitTabs then selects the stored tab. A message is sent when
 * the page is removed from its parent.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using Xamarin.Forms;
using WhiteLabel.Shared.DTOs;

using Valnovik.Mobile.Views;
using Valnovik.Mobile.ViewModels;
using Valnovik.Mobile.Resources;
using Valnovik.Mobile.Services;

namespace Valnovik.Mobile.Pages 
{
	public partial class MembershipDetailPage : ContentPage 
	{
		/// <summary>
		/// Cached once it is positive, because Parallax divides by it.
		/// </summary>
		double _headerHeight;
		/// <summary>
		/// Holds the selected tab, which SelectTab deselects before overwriting it, so it must stay
		/// a valid index into the five tabs.
		/// </summary>
		int _tabIndex;
		readonly Grid _tabGrid;
		readonly MembershipDetailViewModel _viewModel;

		public MembershipDetailPage(MembershipData membership, int tabIndex, bool refreshRemote) 
		{
			InitializeComponent();
			SetHeaderConstraints();

			_tabIndex = tabIndex;
			_tabGrid = new Grid { Padding = new Thickness(0, 15) };
			_viewModel = DependencyContainer.Get<MembershipDetailViewModel>(new { handler = new PageViewModelHandler(this), membership, refreshRemote });
			RefreshLayout.BindingContext = BindingContext = _viewModel;

			// Parallax also runs once below, so the header starts in its unscrolled state.
			Scroll.Scrolled += (sender, e) => Parallax();
			NavigationPage.SetBackButtonTitle(this, string.Empty);

			Parallax();
		}

		protected override async void OnAppearing() 
		{
			base.OnAppearing();
			await _viewModel.InitializeAsync();
		}

		protected override void OnParentSet() 
		{
			base.OnParentSet();
			// Sent once the page leaves the navigation stack, not when a page only covers it.
			if (Parent == null)
				MessagingCenter.Send(this, Messaging.PageDisappearing);
		}

		protected override void OnSizeAllocated(double width, double height) 
		{
			base.OnSizeAllocated(width, height);
			// This can run many times as the layout changes, and InitTabs returns early after the
			// first build.
			InitTabs();
		}

		void SetHeaderConstraints() 
		{
			RelativeLayout.SetXConstraint(HeaderBackground, Constraint.Constant(0));
			RelativeLayout.SetYConstraint(HeaderBackground, Constraint.Constant(0));
			RelativeLayout.SetWidthConstraint(HeaderBackground, Constraint.RelativeToParent(parent => parent.Width));
			RelativeLayout.SetHeightConstraint(HeaderBackground, Constraint.RelativeToParent(parent => parent.Height));

			// The logo is a square 80% of the header height, centred: a 400x100 header gives an
			// 80x80 logo at x 160, y 10.
			RelativeLayout.SetXConstraint(Logo, Constraint.RelativeToParent(parent => parent.Width / 2 - parent.Height * 0.8 / 2));
			RelativeLayout.SetYConstraint(Logo, Constraint.RelativeToParent(parent => parent.Height / 2 - parent.Height * 0.8 / 2));
			RelativeLayout.SetWidthConstraint(Logo, Constraint.RelativeToParent(parent => parent.Height * 0.8));
			RelativeLayout.SetHeightConstraint(Logo, Constraint.RelativeToParent(parent => parent.Height * 0.8));
		}

		void Parallax() 
		{
			// bug on android, height is not accurate when view first loaded
			if (_headerHeight <= 0)
				_headerHeight = Header.Height;
			var offset = Scroll.ScrollY;
			// With a header height of 200 and an offset of 50, scale is 0.75, and at an offset of
			// 200 the logo has shrunk to nothing.
			var scale = (_headerHeight - offset) / _headerHeight;

			if (offset > 0) 
			{
				Logo.Scale = scale;
				Logo.Opacity = scale;
				// Moving by half the offset makes the header scroll at half speed.
				Logo.TranslationY = offset / 2;
				HeaderBackground.TranslationY = offset / 2;
			}
			else 
			{
				// Zero or negative offsets restore the resting state.
				Logo.Scale = 1;
				Logo.Opacity = 1;
				Logo.TranslationY = 0;
				HeaderBackground.TranslationY = 0;
			}
		}

		void InitTabs() 
		{
			if (_tabGrid.Children.Count > 0)
				return;

			var tabs = new TabData[] 
			{
				new TabData { Image = "Rewards", Text = Strings.MerchantDetails_TabRewards, Content = new RewardsView(_viewModel.Membership) },
				new TabData { Image = "Offers", Text = Strings.MerchantDetails_TabOffers, Content = new OffersView(_viewModel.Membership) },
				new TabData { Image = "Events", Text = Strings.MerchantDetails_TabEvents, Content = new EventsView(_viewModel.Membership) },
				new TabData { Image = "Refer", Text = Strings.MerchantDetails_TabRefer, Content = new ReferralsView(_viewModel.Membership) },
				new TabData { Image = "Info", Text = Strings.MerchantDetails_TabInfo, Content = new InfoView(_viewModel.Membership) },
			};

			foreach (var item in tabs.Select((tab, i) => new { data = tab, index = i })) 
			{
				var tabItem = new Views.TabItem
				{
					Image = item.data.Image,
					Text = item.data.Text,
					IsSelected = false
				};

				// item.index is captured per loop iteration, so each tab selects its own index.
				tabItem.Tapped += (sender, args) => SelectTab(item.index, true);

				_tabGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
				_tabGrid.Children.Add(tabItem, item.index, 0);

				TabContent.Children.Add(item.data.Content);
			}

			// Each tab needs at least 40 units, so five tabs need 200, and a narrower page scrolls
			// the tab strip sideways.
			var minimumWidth = tabs.Length * 40;
			if (Width < minimumWidth)
			{
				Tabs.Content = new ScrollView { Orientation = ScrollOrientation.Horizontal, Content = _tabGrid };
			}
			else
			{
				Tabs.Content = _tabGrid;	
			}

			// Not user initiated, so the initial selection is not reported to metrics.
			SelectTab(_tabIndex, false);
		}

		void SelectTab(int tabIndex, bool userInitiated) 
		{
			var children = _tabGrid.Children.Cast<Views.TabItem>().ToList();

			// The old tab is cleared first, so choosing the current tab again leaves it selected.
			children[_tabIndex].IsSelected = false;
			children[tabIndex].IsSelected = true;
			// Keeps the visible content and the stored index in step.
			TabContent.CurrentIndex = _tabIndex = tabIndex;

			if (userInitiated)
			{
				Metrics.ReportEvent("Membership Detail: tab selected", new Dictionary<string, string> { ["TabIndex"] = tabIndex.ToString() });
			}
		}

		async void OnCancelMembershipClicked(object sender, EventArgs e) 
		{
			// The page is popped only after the cancel call completes, and the event is reported
			// after that.
			await _viewModel.CancelMembershipAsync();
			await Navigation.PopAsync();

			Metrics.ReportEvent("Membership Detail: canceled membership");
		}

		/// <summary>
		/// Holds each tab's icon, label and content until InitTabs turns it into a TabItem and a
		/// TabContent child.
		/// </summary>
		class TabData
		{
			public ImageSource Image { get; set; }
			public string Text { get; set; }
			public View Content { get; set; }
		}
	}
}
