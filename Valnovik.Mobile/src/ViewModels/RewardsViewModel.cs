/*
 * Keeps a membership's rewards page in step with its data. The constructor and each membership
 * update copy the point balance and leaderboard flag into bindable properties. They then swap the
 * reward rows in one call, ordered from fewest to most points required.
 */
using System.Linq;
using Valnovik.Mobile.Components;
using WhiteLabel.Shared.DTOs;
using Xamarin.Forms;

namespace Valnovik.Mobile.ViewModels
{
    /// <summary>
    /// Lists a membership's rewards by points required, with the point balance, rebuilt whenever
    /// the membership data changes.
    /// </summary>
    public sealed class RewardsViewModel : MembershipDetailChildViewModel
    {
        public static readonly BindableProperty PointBalanceProperty =
            BindableProperty.Create(nameof(PointBalance), typeof (int), typeof (RewardsViewModel), default(int));

        public static readonly BindableProperty HasLeaderboardProperty =
            BindableProperty.Create(nameof(HasLeaderboard), typeof (bool), typeof (RewardsViewModel), default(bool));

        public int PointBalance
        {
            get { return (int) GetValue(PointBalanceProperty); }
            set { SetValue(PointBalanceProperty, value); }
        }

        public bool HasLeaderboard
        {
            get { return (bool) GetValue(HasLeaderboardProperty); }
            set { SetValue(HasLeaderboardProperty, value); }
        }

        public ObservableCollectionEx<RewardItemViewModel> Rewards { get; }

        public RewardsViewModel(MembershipData membership)
            : base(membership)
        {
            Rewards = new ObservableCollectionEx<RewardItemViewModel>();

            // Called here so the first render already has rewards without waiting for an update.
            OnMembershipUpdated(membership);
        }

        protected override void OnMembershipUpdated(MembershipData membership)
        {
            var rewards = membership.Rewards;

            // Each row is also handed the balance directly, so rows do not depend on this property
            // being set first.
            PointBalance = rewards.PointBalance;
            HasLeaderboard = rewards.HasLeaderboard;

            // A single Replace swaps the whole list, so rewards dropped from the membership
            // disappear instead of piling up. Rewards with equal points keep the order they have
            // in the membership data, because OrderBy is stable.
            Rewards.Replace(rewards
                .Items
                .OrderBy(m => m.PointsRequired)
                .Select(m => new RewardItemViewModel(m, rewards.PointBalance))
                .ToList());
        }
    }
}
