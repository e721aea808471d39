/*
 * Wraps an offer for a list row. Details and Expiration read the Offer on each access, and the
 * expiration text comes from GetExpirationString.
 */
using Valnovik.Mobile.Extensions;
using WhiteLabel.Shared.DTOs;

namespace Valnovik.Mobile.ViewModels
{
    public class OfferItemViewModel
    {
        public string Details => Offer.Details;
        public string Expiration => Offer.GetExpirationString();
        public Offer Offer { get; }

        public OfferItemViewModel(Offer offer)
        {
            this.Offer = offer;
        }
    }
}
