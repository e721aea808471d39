using System;
using System.Collections.Generic;

namespace Valnovik.Mobile.Types
{
    /// <summary>
    /// Orders expiry dates soonest first, with offers that never expire (null) last.
    /// </summary>
    public class OfferExpirationComparer : IComparer<DateTime?>
    {
        public int Compare(DateTime? x, DateTime? y)
        {
            if (x == null)
                return y == null ? 0 : 1;

            if (y == null)
                return -1;

            return x.Value.CompareTo(y.Value);
        }
    }
}
