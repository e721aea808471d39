using System;

namespace WhiteLabel.Shared.Models
{
	public class BusinessHours
	{
		public BusinessDay Sunday { get; set; }
		public BusinessDay Monday { get; set; }
		public BusinessDay Tuesday { get; set; }
		public BusinessDay Wednesday { get; set; }
		public BusinessDay Thursday { get; set; }
		public BusinessDay Friday { get; set; }
		public BusinessDay Saturday { get; set; }
	}

	/// <summary>
	/// A day missing either time is closed; a Close before Open runs past midnight.
	/// </summary>
	public class BusinessDay
	{
		public TimeSpan? Open { get; set; }
		public TimeSpan? Close { get; set; }
	}

	/// <summary>
	/// Push categories. The values from Rewards to Info are the membership detail tabs plus one.
	/// </summary>
	public enum NotificationCategory
	{
		Rewards = 1,
		Offers = 2,
		Events = 3,
		Referrals = 4,
		Info = 5,
		MemberEvent = 6,
	}
}
