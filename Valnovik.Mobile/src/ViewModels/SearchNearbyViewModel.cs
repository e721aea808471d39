/*
 * Specializes SearchViewModel so that its results come from a nearby merchant query around the
 * given location with a fixed radius; unlike the name search, it cannot run without a location.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Valnovik.Mobile.Net;
using Valnovik.Mobile.Resources;
using Valnovik.Mobile.Services;
using Valnovik.Mobile.Types;
using Humanizer;
using WhiteLabel.Shared.DTOs;
using Valnovik.Mobile.Data;
using ApplicationException = Valnovik.Mobile.Types.ApplicationException;

namespace Valnovik.Mobile.ViewModels
{
    public class SearchNearbyViewModel : SearchViewModel
    {
        /// <summary>
        /// Radius sent with every nearby query; no caller can change it.
        /// </summary>
        private const double DefaultSearchRadius = 25000;

        public SearchNearbyViewModel(IViewModelHandler handler, IMembershipRepository membershipRepo, 
			IMembershipService membershipService, IApiClient apiClient, IUserLocationProvider locationProvider) :
			base(handler, membershipRepo, membershipService, apiClient, locationProvider)
		{
		}

        public override async Task<List<MerchantSearchResult>> GetSearchResultsAsync(UserLocation location)
        {
            // A null location fails here with a localized error instead of reaching the API call.
            if (location == null)
            {
                throw new ApplicationException(Strings.Error_LocationUnavailable);
            }

            return await _apiClient.SearchMerchantsNearbyAsync(location.Latitude, location.Longitude, DefaultSearchRadius);
        }
	}
}
