/*
 * A settings screen that takes its view model from the dependency container, fills two pickers
 * with localized labels, and copies picker and switch changes back onto the view model while
 * reporting each change to Metrics. The notifications section is rebuilt whenever the view model's
 * notification collection changes, with one switch cell per item. Each toggle calls the view model
 * at once and reverts the switch on failure. Change handlers ignore events until the page first
 * appears, so initial values are not counted as user edits. Settings load when the page gets a
 * parent and are committed when OnDone is called.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using Valnovik.Mobile.Resources;
using Valnovik.Mobile.Services;
using Valnovik.Mobile.Types;
using Valnovik.Mobile.ViewModels;
using Valnovik.Mobile.Views;
using Xamarin.Forms;

namespace Valnovik.Mobile.Pages
{
	public partial class SettingsPage : ContentPage, INavigationModal
	{
		private readonly SettingsViewModel _viewModel;
		/// <summary>
		/// Stays false until OnAppearing and is never reset; every change handler returns early
		/// while it is false, so values set in the constructor or by binding are not reported or
		/// written back.
		/// </summary>
		private bool _hasAppeared;

		public SettingsPage()
		{
			InitializeComponent();

			_viewModel = DependencyContainer.Get<SettingsViewModel>(new { handler = new PageViewModelHandler(this) });
			BindingContext = _viewModel;

			DetailLevelPicker.Options.Add(Strings.Settings_HomeScreen_DetailLevel_Default);
			DetailLevelPicker.Options.Add(Strings.Settings_HomeScreen_DetailLevel_Compact);
			DetailLevelPicker.Options.Add(Strings.Settings_HomeScreen_DetailLevel_Minimal);
			// The value must be one of the three labels just added, because DetailLevelFromString
			// throws on any other picker text.
			DetailLevelPicker.CurrentValue = DetailLevelToString(_viewModel.DetailLevel);

			SortByPicker.Options.Add(Strings.Settings_HomeScreen_SortBy_MostVisited);
			SortByPicker.Options.Add(Strings.Settings_HomeScreen_SortBy_LastVisited);
			SortByPicker.Options.Add(Strings.Settings_HomeScreen_SortBy_Alphabetically);
			SortByPicker.CurrentValue = SortByOptionToString(_viewModel.SortByOption);

			// Subscribed in the constructor so that any change to the collection, including one
			// made during initialization, rebuilds the notifications section.
			_viewModel.NotificationSettings.CollectionChanged += OnNotificationSettingsCollectionChanged;
			// Called once here so the two switches match the starting detail level before any user
			// change.
			UpdateOptionsEnabled();

			NavigationPage.SetBackButtonTitle(this, string.Empty);
			Metrics.ReportEvent("Settings: viewed");
		}

		/// <summary>
		/// Runs only when the garbage collector finalizes the page, so the view model goes back to
		/// the container at no fixed time.
		/// </summary>
		~SettingsPage()
		{
			DependencyContainer.Release(_viewModel);
		}

		protected override async void OnParentSet()
		{
			base.OnParentSet();
			// OnParentSet also fires on removal with a null Parent; settings load only when the
			// page is attached.
			if (Parent != null)
				await _viewModel.InitializeAsync();
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
			_hasAppeared = true;
		}

		public void OnDone()
		{
			// The picker and switch handlers only set view-model properties, and this call commits
			// them. Notification toggles are sent separately, as they happen.
			_viewModel.CommitSettings();
		}

		private void OnDetailLevelChanged(object sender, EventArgs e)
		{
			if (!_hasAppeared)
				return;

			_viewModel.DetailLevel = DetailLevelFromString(DetailLevelPicker.CurrentValue);
			UpdateOptionsEnabled();
			Metrics.ReportEvent("Settings: changed detail level", new Dictionary<string, string> { { "Value", _viewModel.DetailLevel.ToString() } });
		}

		private void OnSortByChanged(object sender, EventArgs e)
		{
			if (!_hasAppeared)
				return;

			_viewModel.SortByOption = SortByOptionFromString(SortByPicker.CurrentValue);
			Metrics.ReportEvent("Settings: changed sort by", new Dictionary<string, string> { { "Value", _viewModel.SortByOption.ToString() } });
		}

		public void OnUpcomingRewardsChanged(object sender, ToggledEventArgs e)
		{
			if (!_hasAppeared)
				return;

			_viewModel.ShowUpcomingRewards = e.Value;
			Metrics.ReportEvent("Settings: changed show upcoming rewards", new Dictionary<string, string> { { "Value", _viewModel.ShowUpcomingRewards.ToString() } });
		}

		private void OnReferralOffersChanged(object sender, ToggledEventArgs e)
		{
			if (!_hasAppeared)
				return;

			_viewModel.ShowReferralOffers = e.Value;
			Metrics.ReportEvent("Settings: changed show referral offers", new Dictionary<string, string> { { "Value", _viewModel.ShowReferralOffers.ToString() } });
		}

		private void UpdateOptionsEnabled()
		{
			// For example, choosing Minimal disables both the upcoming-rewards and referral-offers
			// switches, and choosing Default or Compact enables them again.
			var enabled = _viewModel.DetailLevel != DetailLevel.Minimal;

			UpcomingRewardsSwitch.IsEnabled = ReferralOffersSwitch.IsEnabled = enabled;
		}

		private void OnNotificationSettingsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			// The whole section is rebuilt for every kind of change (add, remove, reset), so the
			// cells always match the collection's current contents and order.
			NotificationsSection.Clear();

			if (!_viewModel.NotificationSettings.Any())
			{
				// An empty collection shows one disabled placeholder row instead of switches.
				NotificationsSection.Add(new TextCell { Text = Strings.Settings_Notifications_NoMemberships, IsEnabled = false });
				return;
			}

			foreach (var item in _viewModel.NotificationSettings)
			{
				var cell = new ImageSwitchCell { Source = item.MerchantLogoUrl, Text = item.MerchantName, On = item.IsEnabled };

				// The lambda captures this iteration's cell and item, so each switch updates only
				// its own merchant.
				cell.Toggled += async (obj, args) => await OnNotificationSettingsToggledAsync(cell, item);

				NotificationsSection.Add(cell);
			}
		}

		private async Task OnNotificationSettingsToggledAsync(ImageSwitchCell cell, NotificationSettingItemViewModel item)
		{
			// A switch set back to the accepted value (the revert below) sends nothing.
			if (!_hasAppeared || cell.On == item.IsEnabled)
				return;

			try
			{
				await _viewModel.SetNotificationsEnabledAsync(item.MerchantId, cell.On);
				Metrics.ReportEvent("Settings: toggled notification settings", new Dictionary<string, string> { { "Value", cell.On.ToString() } });
			}
			catch (Exception ex)
			{
				// The switch goes back to the item's last accepted value, so the UI matches what
				// the view model holds.
				Metrics.ReportException(ex);
				cell.On = item.IsEnabled;
			}
		}

		/// <summary>
		/// Inverse of DetailLevelToString, matched by exact string equality against the localized
		/// labels. Any other text throws ArgumentOutOfRangeException.
		/// </summary>
		private DetailLevel DetailLevelFromString(string value)
		{
			if (value == Strings.Settings_HomeScreen_DetailLevel_Default)
				return DetailLevel.Default;
			if (value == Strings.Settings_HomeScreen_DetailLevel_Compact)
				return DetailLevel.Compact;
			if (value == Strings.Settings_HomeScreen_DetailLevel_Minimal)
				return DetailLevel.Minimal;
			throw new ArgumentOutOfRangeException();
		}

		private string DetailLevelToString(DetailLevel value)
		{
			switch (value)
			{
				case DetailLevel.Default:
					return Strings.Settings_HomeScreen_DetailLevel_Default;
				case DetailLevel.Compact:
					return Strings.Settings_HomeScreen_DetailLevel_Compact;
				case DetailLevel.Minimal:
					return Strings.Settings_HomeScreen_DetailLevel_Minimal;
				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		/// <summary>
		/// Inverse of SortByOptionToString, using the same exact-match rule, so unknown text
		/// throws.
		/// </summary>
		private SortByOption SortByOptionFromString(string value)
		{
			if (value == Strings.Settings_HomeScreen_SortBy_MostVisited)
				return SortByOption.MostVisited;
			if (value == Strings.Settings_HomeScreen_SortBy_LastVisited)
				return SortByOption.LastVisited;
			if (value == Strings.Settings_HomeScreen_SortBy_Alphabetically)
				return SortByOption.Alphabetically;
			throw new ArgumentOutOfRangeException();
		}

		private string SortByOptionToString(SortByOption value)
		{
			switch (value)
			{
				case SortByOption.MostVisited:
					return Strings.Settings_HomeScreen_SortBy_MostVisited;
				case SortByOption.Alphabetically:
					return Strings.Settings_HomeScreen_SortBy_Alphabetically;
				case SortByOption.LastVisited:
					return Strings.Settings_HomeScreen_SortBy_LastVisited;
				default:
					throw new ArgumentOutOfRangeException();
			}
		}
	}
}
