/*
 * Wraps one leaderboard entry for binding, forwarding its fields and substituting a placeholder
 * name when the entry has none.
 */
using WhiteLabel.Shared.DTOs;
using static Valnovik.Mobile.Resources.Strings;

namespace Valnovik.Mobile.ViewModels
{
    public class RewardsLeaderboardItemViewModel
    {
        private readonly RewardsLeaderboardItem _item;

        public int UserId => _item.UserId;

        public int Rank => _item.Rank;

        public string Name
        {
            get
            {
                // A null name and an empty name both fall back to the placeholder string.
                if (!string.IsNullOrEmpty(_item.Name))
                    return _item.Name;

                return Rewards_Leaderboard_NamePlaceholder;
            }
        }

        public int Points => _item.QualifyingPoints;

        public RewardsLeaderboardItemViewModel(RewardsLeaderboardItem item)
        {
            _item = item;
        }
    }
}
