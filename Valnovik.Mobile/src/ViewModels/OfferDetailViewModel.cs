/*
 * Turns an offer into display text. The expiration uses the localized valid-until format with the
 * date in local time, or the never-expires text when the offer has no expiration date.
 */
using Valnovik.Mobile.Resources;
using WhiteLabel.Shared.DTOs;

namespace Valnovik.Mobile.ViewModels
{
    public class OfferDetailViewModel
    {
        public string Details { get; }
        public string FinePrint { get; }
        public string Expiration { get; }

        public OfferDetailViewModel(Offer offer)
        {
            this.Details = offer.Details;
            this.FinePrint = offer.FinePrint;
            this.Expiration = offer.ExpirationDate.HasValue 
                ? string.Format(Strings.Offers_ValidUntil, offer.ExpirationDate.Value.ToLocalTime()) 
                : Strings.Offers_NeverExpires;
        }
    }
}
