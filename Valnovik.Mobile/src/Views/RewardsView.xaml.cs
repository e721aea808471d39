/*
 * Shows a membership's rewards as item views rebuilt from the view model's Rewards collection,
 * once on construction and again on the main thread whenever that collection changes, while a
 * leaderboard tap opens a page for the membership's merchant.
 */
using System;
using Valnovik.Mobile.Pages;
using Valnovik.Mobile.ViewModels;
using WhiteLabel.Shared.DTOs;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Valnovik.Mobile.Views
{
    public partial class RewardsView : MembershipDetailChildView<RewardsViewModel>
    {       
        private readonly int _merchantId;

        public RewardsView(MembershipData membership)
        {            
            InitializeComponent();
            
            _merchantId = membership.MerchantId;
            
            ViewModel = DependencyContainer.Get<RewardsViewModel>(new { membership });
            // Subscribing before the first build means later changes to the collection also redraw
            // the list.
            ViewModel.Rewards.CollectionChanged += OnRewardsChanged;

            BindingContext = ViewModel;

            UpdateRewards();
        }

        private void OnRewardsChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Queued onto the main thread because the change may be raised off it.
            Device.BeginInvokeOnMainThread(UpdateRewards);
        }

        private void UpdateRewards()
        {
            // Any kind of change rebuilds the whole list, and clearing first stops items appearing
            // twice.
            RewardsList.Children.Clear();

            foreach (var reward in ViewModel.Rewards)
            {
                RewardsList.Children.Add(new RewardItemView(reward));
            }
        }

        void OnLeaderBoardTapped(object sender, EventArgs e)
        {
            this.Navigation.PushAsync(new RewardsLeaderboardPage(_merchantId));
        }
    }
}
