/*
 * Shapes for merchant search hits and merchant detail pages. A merchant's details list its
 * locations, each with an address, optional coordinates and its weekly BusinessHours.
 */
using System.Collections.Generic;
using WhiteLabel.Shared.Models;

namespace WhiteLabel.Shared.DTOs
{
	public class MerchantSearchResult
	{
		public int MerchantId { get; set; }
		public string MerchantName { get; set; }
		public string LogoUrl { get; set; }
		public string Address { get; set; }
		/// <summary>
		/// In meters from the searched point; null when the search had no point.
		/// </summary>
		public double? Distance { get; set; }
	}

	public class MerchantDetails
	{
		public int MerchantId { get; set; }
		public string Name { get; set; }
		public string About { get; set; }
		public List<Location> Locations { get; set; }
	}

	public class Location
	{
		public string Address { get; set; }
		/// <summary>
		/// Either coordinate may be null, leaving the location without a map position.
		/// </summary>
		public double? Latitude { get; set; }
		public double? Longitude { get; set; }
		public BusinessHours Hours { get; set; }
	}
}
