/*
 * Specializes SearchViewModel so that its search results come from a merchant name query, passing
 * every constructor dependency straight to the base class.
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

namespace Valnovik.Mobile.ViewModels
{
    public class SearchByNameViewModel : SearchViewModel
    {
		public SearchByNameViewModel(IViewModelHandler handler, IMembershipRepository membershipRepo,
			IMembershipService membershipService, IApiClient apiClient, IUserLocationProvider locationProvider) :
			base(handler, membershipRepo, membershipService, apiClient, locationProvider)
		{

        }

        public override async Task<List<MerchantSearchResult>> GetSearchResultsAsync(UserLocation location)
        {
            // A null location turns into a null latitude and longitude, so a name search still
            // runs without a position fix; SearchText supplies the query.
            return await _apiClient.SearchMerchantsByNameAsync(SearchText, location?.Latitude, location?.Longitude);
        }
    }
}
