/*
 * Sent notifications, each tied to a merchant by MerchantId, and the per-merchant switches that
 * turn them on or off.
 */
using System;
using System.Collections.Generic;

namespace WhiteLabel.Shared.DTOs
{
	public class Notification
	{
		public int Id { get; set; }
		public int MerchantId { get; set; }
		public string Message { get; set; }
		public DateTime DateSent { get; set; }
	}

	/// <summary>
	/// One entry per membership.
	/// </summary>
	public class NotificationSettings
	{
		public List<MerchantNotificationSetting> Merchants { get; set; }
	}

	public class MerchantNotificationSetting
	{
		public int MerchantId { get; set; }
		public string MerchantName { get; set; }
		public string MerchantLogoUrl { get; set; }
		/// <summary>
		/// Whether this merchant's notifications are on for the member.
		/// </summary>
		public bool IsEnabled { get; set; }
	}
}
