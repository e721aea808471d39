/*
 * Shows a merchant's rewards leaderboard as a grid of labels drawn in code from view model data.
 * The constructor loads row styles from the page resources, resolves the view model with this
 * page's handler and the merchant id, subscribes to its Data changes and reports a view event. The
 * view model loads once the page gets a parent, and each change to Data redraws the whole grid on
 * the main thread. The finalizer hands the view model back to the container.
 */
using Valnovik.Mobile.Effects;
using Valnovik.Mobile.Resources;
using Valnovik.Mobile.Services;
using Valnovik.Mobile.ViewModels;
using System.Collections.Generic;
using System.Collections.Specialized;
using Xamarin.Forms;
using Device = Xamarin.Forms.Device;

namespace Valnovik.Mobile.Pages
{
	public partial class RewardsLeaderboardPage
	{
		Style RowStyle;
		Style HeaderStyle;
		Style MyRowStyle;
		Style MyRowBackgroundStyle;
		Style SeparatorRowStyle;
		Style SeparatorRowBackgroundStyle;

		readonly RewardsLeaderboardViewModel _viewModel;

		public RewardsLeaderboardPage(int merchantId)
		{
			InitializeComponent();
			InitStyles();

			_viewModel = DependencyContainer.Get<RewardsLeaderboardViewModel>(new { handler = new PageViewModelHandler(this), merchantId });
			_viewModel.Data.CollectionChanged += OnLeaderboardChanged;

			BindingContext = _viewModel;

			Metrics.ReportEvent("Rewards: viewed leaderboard", new Dictionary<string, string>
			{
				["MerchantId"] = merchantId.ToString()
			});
		}

		~RewardsLeaderboardPage()
		{
			DependencyContainer.Release(_viewModel);
		}

		void InitStyles()
		{
			LoadStyle("RowStyle", ref RowStyle);
			LoadStyle("HeaderStyle", ref HeaderStyle);
			LoadStyle("MyRowStyle", ref MyRowStyle);
			LoadStyle("MyRowBackgroundStyle", ref MyRowBackgroundStyle);
			LoadStyle("SeparatorRowStyle", ref SeparatorRowStyle);
			LoadStyle("SeparatorRowBackgroundStyle", ref SeparatorRowBackgroundStyle);
		}

		/// <summary>
		/// A missing key leaves the field unchanged, so the labels simply get no style instead of
		/// throwing.
		/// </summary>
		void LoadStyle(string key, ref Style style)
		{
			if (Resources.TryGetValue(key, out object res))
				style = (Style)res;
		}

		protected override async void OnParentSet()
		{
			base.OnParentSet();

			if (Parent != null)
				await _viewModel.InitializeAsync();
		}

		void OnLeaderboardChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			Device.BeginInvokeOnMainThread(() =>
			{
				// Every notification rebuilds all rows, whatever kind of change e describes.
				LeaderboardView.Children.Clear();
				LeaderboardView.RowDefinitions.Clear();

				int row = 0;

				AddRow(row++, Strings.Rewards_Leaderboard_Rank, Strings.Rewards_Leaderboard_Name, Strings.Rewards_Leaderboard_Points, HeaderStyle);

				int lastRank = 0;

				foreach (var it in _viewModel.Data)
				{
					// Any gap in rank adds a "..." row, and lastRank starts at 0. For example,
					// ranks 1, 2 and 7 put a separator before 7, and a list that starts at rank 3
					// opens with one.
					if (it.Rank - lastRank > 1)
					{
						// The background goes in before the row's labels so it is drawn beneath
						// them.
						AddRowBackground(row, SeparatorRowBackgroundStyle);
						AddRow(row++, "...", null, null, SeparatorRowStyle);
					}

					if (it.UserId == _viewModel.UserId)
					{
						AddRowBackground(row, MyRowBackgroundStyle);
						AddRow(row++, it.Rank.ToString(), Strings.Rewards_Leaderboard_Me, it.Points.ToString("N0"), MyRowStyle);
					}
					else
						AddRow(row++, it.Rank.ToString(), it.Name, it.Points.ToString("N0"), RowStyle);

					lastRank = it.Rank;
				}
			});
		}

		void AddRow(int row, string rank, string name, string points, Style style)
		{
			LeaderboardView.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			LeaderboardView.Children.Add(new Label { Text = rank, Style = style }, 0, row);
			LeaderboardView.Children.Add(new Label { Text = name, Style = style }, 1, row);
			LeaderboardView.Children.Add(new Label { Text = points, Style = style, HorizontalTextAlignment = TextAlignment.End }, 2, row);
		}

		void AddRowBackground(int row, Style style)
		{
			// The box spans columns 0 to 2 of a single row, covering the full width behind the
			// three labels.
			LeaderboardView.Children.Add(new BoxView { Style = style }, 0, 3, row, row + 1);
		}
	}
}
