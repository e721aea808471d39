/*
 * Data shapes for a member's standing with merchants. MembershipData gathers one membership's
 * visits, point balance, reward items, offers, events and referral terms, while the other types
 * carry leaderboard rows, the result of claiming a rewards QR code, and a request to send
 * referrals to phone numbers.
 */
using System;
using System.Collections.Generic;

namespace WhiteLabel.Shared.DTOs
{
	/// <summary>
	/// One member's standing with one merchant; rows and calls are keyed by MerchantId.
	/// </summary>
	public class MembershipData
	{
		public int MerchantId { get; set; }
		public string MerchantName { get; set; }
		/// <summary>
		/// Two sizes of the same logo, Small and Medium.
		/// </summary>
		public LogoUrls MerchantLogoUrls { get; set; }
		public int TotalVisits { get; set; }
		public DateTime? LastVisited { get; set; }
		public MembershipRewards Rewards { get; set; }
		public List<Offer> Offers { get; set; }
		public List<Event> Events { get; set; }
		/// <summary>
		/// Null when the merchant has no referral programme.
		/// </summary>
		public ReferralIncentives ReferralIncentives { get; set; }
	}

	public class LogoUrls
	{
		public string Small { get; set; }
		public string Medium { get; set; }
	}

	public class MembershipRewards
	{
		public int PointBalance { get; set; }
		public bool HasLeaderboard { get; set; }
		/// <summary>
		/// The rewards on offer, each stating the points it needs.
		/// </summary>
		public List<Reward> Items { get; set; }
	}

	public class Reward
	{
		public string Title { get; set; }
		public int PointsRequired { get; set; }
	}

	public class Offer
	{
		public string Details { get; set; }
		public string FinePrint { get; set; }
		/// <summary>
		/// Null for an offer that never expires.
		/// </summary>
		public DateTime? ExpirationDate { get; set; }
	}

	public class Event
	{
		public int Id { get; set; }
		public string Title { get; set; }
		public DateTime StartDate { get; set; }
		public DateTime EndDate { get; set; }
		public string Address { get; set; }
		/// <summary>
		/// Nullable, so an event may have an address but no position to put on a map.
		/// </summary>
		public double? Latitude { get; set; }
		public double? Longitude { get; set; }
	}

	public class EventDetails
	{
		public string Details { get; set; }
	}

	public class ReferralIncentives
	{
		public string MyOffer { get; set; }
		public string TheirOffer { get; set; }
	}

	public class RewardsLeaderboardItem
	{
		public int UserId { get; set; }
		public int Rank { get; set; }
		public string Name { get; set; }
		public int QualifyingPoints { get; set; }
	}

	public class RewardsQrResult
	{
		public int Amount { get; set; }
		public string MerchantName { get; set; }
	}

	public class SendReferralsPayload
	{
		public string From { get; set; }
		public string Message { get; set; }
		/// <summary>
		/// Each number carries its own country code, so one request can reach numbers in different
		/// countries.
		/// </summary>
		public List<ReferralPhoneNumber> PhoneNumbers { get; set; }
	}

	public class ReferralPhoneNumber
	{
		public string CountryCode { get; set; }
		public string Number { get; set; }
	}
}
