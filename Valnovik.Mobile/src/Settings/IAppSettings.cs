/*
 * User settings: identity and auth token, phone details, display and sort choices from the Types
 * enums, and two boolean toggles, plus a Reset method.
 */
using Valnovik.Mobile.Types;

namespace Valnovik.Mobile.Settings
{
    public interface IAppSettings
    {
        int UserId { get; set; }
        string UserAuthToken { get; set; }
        string UserFirstName { get; set; }
        string UserLastName { get; set; }
        string UserCountryCode { get; set; }
        string UserPhoneNumber { get; set; }
        DetailLevel DetailLevel { get; set; }
        SortByOption SortByOption { get; set; }
        bool ShowUpcomingRewards { get; set; }
        bool ShowReferralOffers { get; set; }

        void Reset();
    }
}
