/*
 * Request and response shapes for signing up by phone number, and for setting a member's name and
 * birthday.
 */
using System;

namespace WhiteLabel.Shared.DTOs
{
	public class RegistrationPayload
	{
		public string CountryCode { get; set; }
		public string PhoneNumber { get; set; }
		public string VerificationRequestId { get; set; }
	}

	public class RegistrationResult
	{
		public int UserId { get; set; }
		public string AuthToken { get; set; }
		public string FirstName { get; set; }
		public string LastName { get; set; }
		/// <summary>
		/// Nullable, so a member who has not given a birthday has none.
		/// </summary>
		public DateTime? Birthday { get; set; }
	}

	public class Profile
	{
		public string FirstName { get; set; }
		public string LastName { get; set; }
		public DateTime? Birthday { get; set; }
	}
}
