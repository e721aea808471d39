/*
 * Turns a membership's offers into a list of item view models sorted by expiration date, and
 * exposes an IsEmpty flag for binding. The constructor creates the collection and then runs the
 * update override directly, so items exist as soon as the object is built.
 */
using System.Linq;
using Valnovik.Mobile.Components;
using Valnovik.Mobile.Types;
using WhiteLabel.Shared.DTOs;
using Xamarin.Forms;

namespace Valnovik.Mobile.ViewModels
{
    public sealed class OffersViewModel : MembershipDetailChildViewModel
    {
        public static readonly BindableProperty IsEmptyProperty =
            BindableProperty.Create(
                nameof(IsEmpty),
                typeof (bool),
                typeof (OffersViewModel),
                default(bool),
                BindingMode.OneWay);

        public bool IsEmpty
        {
            get { return (bool) GetValue(IsEmptyProperty); }
            set { SetValue(IsEmptyProperty, value); }
        }

        public ObservableCollectionEx<OfferItemViewModel> Offers { get; }

        public OffersViewModel(MembershipData membership)
            : base(membership)
        {
            // Created before the update call below, because OnMembershipUpdated writes into this
            // collection.
            Offers = new ObservableCollectionEx<OfferItemViewModel>();

            OnMembershipUpdated(membership);
        }

        protected override void OnMembershipUpdated(MembershipData membership)
        {
            // ToList builds every OfferItemViewModel before the collection is touched, so Replace
            // receives a finished list.
            var offers = membership
                .Offers
                .OrderBy(m => m.ExpirationDate, new OfferExpirationComparer())
                .Select(m => new OfferItemViewModel(m))
                .ToList();

            Offers.Replace(offers);

            // Computed from the collection after replacement, so a membership with no offers sets
            // IsEmpty to true.
            IsEmpty = !Offers.Any();
        }
    }
}
