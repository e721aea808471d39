/*
 * Precomputes display values for one reward from the user's point balance: a capped progress
 * fraction, a colour that switches once the reward is reachable, and localized text for points to
 * go and points required.
 */
using System;
using Humanizer;
using WhiteLabel.Shared.DTOs;
using Xamarin.Forms;
using Color = Xamarin.Forms.Color;
using static Valnovik.Mobile.Resources.Strings;

namespace Valnovik.Mobile.ViewModels
{
    public class RewardItemViewModel
    {
        public string Title { get; }

        public float Progress { get; }
        public Color ProgressColor { get; set; }

        public string PointsToGo { get; }
        public string PointsRequired { get; }

        public RewardItemViewModel(Reward reward, int pointBalance)
        {
            Title = reward.Title;

            // Float division capped at 1: a balance of 150 toward 200 gives 0.75, and 300 toward
            // 200 gives 1.0.
            Progress = Math.Min((float) pointBalance / reward.PointsRequired, 1.0f);

            ProgressColor = pointBalance >= reward.PointsRequired
                ? Color.FromHex("57C384")
                : Color.FromHex("2B2E36");

            // Zero or negative once the balance meets the requirement, which selects the Available
            // text. With 200 required and 150 held it is 50, shown with the to-go suffix.
            var pointsToGo = reward.PointsRequired - pointBalance;

            PointsToGo = pointsToGo > 0
                ? $"{Rewards_PointAbbreviated.ToQuantity(pointsToGo)} {Rewards_ToGo}"
                : Rewards_Available;

            PointsRequired = Rewards_PointAbbreviated.ToQuantity(reward.PointsRequired);
        }
    }
}
