/*
 * Builds an offer's expiry text by humanizing the expiration date against the current UTC date, or
 * returns the never-expires text when no date is set.
 */
using System;
using WhiteLabel.Shared.DTOs;

namespace Valnovik.Mobile.Extensions
{
	public static class OfferExtensions
	{
		public static string GetExpirationString(this Offer offer)
		{
			if (offer.ExpirationDate.HasValue)
			{
				return string.Format(Resources.Strings.Offers_Expires, offer.ExpirationDate.Value.CustomHumanize(DateTime.UtcNow));
			}

			return Resources.Strings.Offers_NeverExpires;
		}
	}
}
