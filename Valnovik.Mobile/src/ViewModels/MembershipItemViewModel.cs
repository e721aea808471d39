/*
 * Builds the display row for one merchant membership. The row is itself the list of its sub-rows,
 * filled once in the constructor from the membership data and from settings read there. Sub-rows
 * follow a fixed order: affordable rewards by cost, then optionally the cheapest reward not yet
 * affordable, then offers by expiration, then events by start date, then an optional referral row.
 * Each sub-row points back to this item and names a target tab index. Equality and hashing use
 * only the merchant id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Humanizer;
using Valnovik.Mobile.Extensions;
using Valnovik.Mobile.Resources;
using Valnovik.Mobile.Settings;
using Valnovik.Mobile.Types;
using WhiteLabel.Shared.DTOs;
using Xamarin.Forms;

namespace Valnovik.Mobile.ViewModels
{
    public class MembershipItemViewModel : List<MembershipSubItemViewModel>
    {
        /// <summary>
        /// Created once and given to every sub-item as Parent, so children refer back to this item
        /// without holding a strong reference to it.
        /// </summary>
        private readonly WeakReference<MembershipItemViewModel> _weakThis;

        private readonly DetailLevel _detailLevel;
        private readonly bool _showUpcomingRewards;
        private readonly bool _showReferralOffers;
        private readonly bool _showDetailText;

        public int Id => Membership.MerchantId;
        public string Name => Membership.MerchantName;
        public string LogoUrl => Membership.MerchantLogoUrls.Small;

        public MembershipData Membership { get; }

        public MembershipItemViewModel(MembershipData membership, IAppSettings settings)
        {
            Membership = membership;

            _detailLevel = settings.DetailLevel;
            _showUpcomingRewards = settings.ShowUpcomingRewards;
            _showReferralOffers = settings.ShowReferralOffers;
            // Only the Default level shows detail text; any other level that is not Minimal still
            // lists rows, but their DetailText is null.
            _showDetailText = settings.DetailLevel == DetailLevel.Default;
            _weakThis = new WeakReference<MembershipItemViewModel>(this);

            // Must run after every field above is set, because the sub-item factories read those
            // fields; moved earlier, they would see default values such as false for
            // _showDetailText.
            AddSubItems();
        }

        private void AddSubItems()
        {
            // At the Minimal level the list stays empty.
            if (_detailLevel == DetailLevel.Minimal)
                return;

            var allRewards = Membership.Rewards.Items.OrderBy(m => m.PointsRequired).ToList();
            // allRewards is sorted ascending and Where keeps that order, so the affordable rewards
            // form a prefix of allRewards. With costs 50, 100 and 200 and a balance of 120, the
            // prefix is 50 and 100.
            var sortedAffordableRewards = allRewards.Where(m => m.PointsRequired <= Membership.Rewards.PointBalance).ToList();

            AddRange(sortedAffordableRewards.Select(CreateRewardSubItem));

            //Conditional to add next reward item.  returns first of allRewards that isn't contained in sortedAffordableRewards
            if (_showUpcomingRewards)
            {
                // Skipping that prefix yields the cheapest unaffordable reward, 200 in the
                // example. It is null when every reward is affordable.
                var nextReward = allRewards.Skip(sortedAffordableRewards.Count).Take(1).FirstOrDefault();
                if (nextReward != null)
                {
                    Add(CreateNextRewardSubItem(nextReward));
                }
            }

            // Offers go through OfferExpirationComparer rather than the default date ordering.
            AddRange(Membership.Offers.OrderBy(m => m.ExpirationDate, new OfferExpirationComparer()).Select(CreateOfferSubItem));
            AddRange(Membership.Events.OrderBy(m => m.StartDate).Select(CreateEventSubItem));

            if (_showReferralOffers && Membership.ReferralIncentives != null)
                Add(CreateReferralSubItem(Membership.ReferralIncentives));

            //Make the last row's margin bigger so we don't touch the bottom
            var lastSubItem = this.LastOrDefault();
            if (lastSubItem != null)
            {
                // Replaces any margin the last row had, whatever its kind. An empty list gets no
                // change.
                lastSubItem.Margin = new Thickness(0, 0, 0, 5);
            }
        }

        private MembershipSubItemViewModel CreateRewardSubItem(Reward reward)
        {
            return new MembershipSubItemViewModel
            {
                Image = "RewardItem",
                Text = reward.Title,
                DetailText = _showDetailText ? Strings.Rewards_PointAbbreviated.ToQuantity(reward.PointsRequired) : null,
                Parent = _weakThis,
                TargetTabIndex = 0
            };
        }

        private MembershipSubItemViewModel CreateNextRewardSubItem(Reward reward)
        {
            // Always positive, because this reward was chosen as unaffordable: 200 - 120 = 80,
            // which ToQuantity formats with the point abbreviation.
            var pointsToGo = reward.PointsRequired - Membership.Rewards.PointBalance;
            var detailText = string.Format(Strings.Memberships_Reward_PointsToGoFormat, Strings.Rewards_PointAbbreviated.ToQuantity(pointsToGo));
            return new MembershipSubItemViewModel
            {
                Image = "NextRewardItem",
                Text = reward.Title,
                DetailText = _showDetailText ? detailText : null,
                Parent = _weakThis,
                TargetTabIndex = 0
            };
        }

        private MembershipSubItemViewModel CreateOfferSubItem(Offer offer)
        {
            return new MembershipSubItemViewModel
            {
                Image = "OfferItem",
                Text = offer.Details,
                DetailText = _showDetailText ? offer.GetExpirationString() : null,
                Parent = _weakThis,
                TargetTabIndex = 1
            };
        }

        private MembershipSubItemViewModel CreateEventSubItem(Event @event)
        {
            // An event not yet started is described from its start date; one already started is
            // described from its end date.
            var isUpcoming = @event.StartDate > DateTime.UtcNow;
            string detailText;
            if (isUpcoming)
            {
                detailText = string.Format(Strings.Memberships_Event_StartFormat, (DateTime.UtcNow - @event.StartDate).Humanize());
            }
            else
            {
                detailText = string.Format(Strings.Memberships_Event_EndFormat, (DateTime.UtcNow - @event.EndDate).Humanize());
            }
            return new MembershipSubItemViewModel
            {
                Image = "EventItem",
                Text = @event.Title,
                DetailText = _showDetailText ? detailText : null,
                Parent = _weakThis,
                TargetTabIndex = 2
            };
        }

        private MembershipSubItemViewModel CreateReferralSubItem(ReferralIncentives incentives)
        {
            return new MembershipSubItemViewModel
            {
                Image = "ReferItem",
                Text = incentives.MyOffer,
                DetailText = _showDetailText ? Strings.Memberships_Referral_Detail : null,
                Parent = _weakThis,
                TargetTabIndex = 3
            };
        }

        /// <summary>
        /// Assumes other is not null; the object override reaches this only after its null and type
        /// checks.
        /// </summary>
        protected bool Equals(MembershipItemViewModel other)
        {
            return other.Id == Id;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // Exact type match, so a subclass instance with the same Id is not equal.
            if (obj.GetType() != GetType()) return false;
            return Equals((MembershipItemViewModel)obj);
        }

        public override int GetHashCode()
        {
            // Matches Equals, which compares only Id, so items for one merchant hash alike.
            return Id.GetHashCode();
        }

        public static bool operator ==(MembershipItemViewModel left, MembershipItemViewModel right)
        {
            // The static object.Equals handles null on either side before calling the override, so
            // == never recurses into itself.
            return Equals(left, right);
        }

        public static bool operator !=(MembershipItemViewModel left, MembershipItemViewModel right)
        {
            return !Equals(left, right);
        }
    }
}
