// Stand-in for the customer web API that can't be had here: the in-memory state behind the stub
// server, built once per process from seed.json and kept across server restarts.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using WhiteLabel.Shared.DTOs;

namespace Valnovik.ApiServer
{
	/// <summary>
	/// Everything the server knows. The server locks <see cref="Sync"/> around every request, so a
	/// test reading several members at once while requests may run should lock it too.
	/// </summary>
	public class Store
	{
		public object Sync { get; } = new object();
		/// <summary>When the seed was loaded (UTC, whole seconds); all seed dates are relative to it.</summary>
		public DateTime StartedUtc { get; private set; }
		public List<Merchant> Merchants { get; } = new List<Merchant>();
		/// <summary>Seeded leaderboard members (no phone number) and registered app users.</summary>
		public List<User> Users { get; } = new List<User>();
		public List<Notification> Notifications { get; } = new List<Notification>();
		public List<QrToken> QrTokens { get; } = new List<QrToken>();
		public List<Referral> Referrals { get; } = new List<Referral>();
		/// <summary>Auth token to user id; every token ever issued stays valid.</summary>
		public Dictionary<string, int> Tokens { get; } = new Dictionary<string, int>();

		public static string NormalizeCountryCode(string code) => (code ?? "").Trim().TrimStart('+');
		public static string NormalizePhone(string phone) => new string((phone ?? "").Where(char.IsDigit).ToArray());

		/// <summary>The registered user for a country code ("1" or "+1") and national number, or null.</summary>
		public User FindUser(string countryCode, string phoneNumber)
		{
			var cc = NormalizeCountryCode(countryCode);
			var phone = NormalizePhone(phoneNumber);
			return Users.FirstOrDefault(u => u.PhoneNumber != null && u.CountryCode == cc && u.PhoneNumber == phone);
		}

		public User FindUser(int id) => Users.FirstOrDefault(u => u.Id == id);
		public Merchant FindMerchant(int id) => Merchants.FirstOrDefault(m => m.Id == id);

		public User AddUser(string countryCode, string phoneNumber)
		{
			var user = new User
			{
				Id = Math.Max(100, Users.Max(u => u.Id) + 1),
				CountryCode = NormalizeCountryCode(countryCode),
				PhoneNumber = NormalizePhone(phoneNumber),
			};
			Users.Add(user);
			return user;
		}

		/// <summary>Reads seed.json beside the assembly, or the copy embedded in it.</summary>
		public static Store Load()
		{
			var file = Path.Combine(Path.GetDirectoryName(typeof(Store).Assembly.Location) ?? ".", "seed.json");
			string json;
			if (File.Exists(file))
				json = File.ReadAllText(file);
			else
				using (var reader = new StreamReader(typeof(Store).Assembly.GetManifestResourceStream("Valnovik.ApiServer.seed.json")))
					json = reader.ReadToEnd();
			return FromSeed(JsonConvert.DeserializeObject<Seed>(json), DateTime.UtcNow);
		}

		private static Store FromSeed(Seed seed, DateTime nowUtc)
		{
			var now = new DateTime(nowUtc.Ticks - nowUtc.Ticks % TimeSpan.TicksPerSecond, DateTimeKind.Utc);
			var hour = new DateTime(now.Year, now.Month, now.Day, now.Hour, 0, 0, DateTimeKind.Utc);
			var store = new Store { StartedUtc = now };

			foreach (var m in seed.Merchants)
			{
				store.Merchants.Add(new Merchant
				{
					Id = m.Id, Name = m.Name, About = m.About, Logos = m.Logos, HasLeaderboard = m.HasLeaderboard,
					Locations = m.Locations ?? new List<Location>(),
					Rewards = m.Rewards ?? new List<Reward>(),
					ReferralIncentives = m.ReferralIncentives,
					Offers = (m.Offers ?? new List<SeedOffer>()).Select(o => new Offer
					{
						Details = o.Details, FinePrint = o.FinePrint,
						ExpirationDate = o.DaysFromNow.HasValue ? hour.AddDays(o.DaysFromNow.Value) : (DateTime?)null
					}).ToList(),
					Events = (m.Events ?? new List<SeedEvent>()).Select(e => new Event
					{
						Id = e.Id, Title = e.Title, Address = e.Address, Latitude = e.Latitude, Longitude = e.Longitude,
						StartDate = hour.AddDays(e.DaysFromNow),
						EndDate = hour.AddDays(e.DaysFromNow).AddHours(e.DurationHours)
					}).ToList(),
					EventDetails = (m.Events ?? new List<SeedEvent>()).ToDictionary(e => e.Id, e => e.Details),
				});
			}

			foreach (var member in seed.Members)
			{
				var user = new User { Id = member.Id, FirstName = member.FirstName, LastName = member.LastName };
				foreach (var p in member.Points)
					user.Memberships[p.Key] = new Membership { MerchantId = p.Key, Points = p.Value, TotalVisits = 1 + p.Value / 40, LastVisited = now.AddDays(-3) };
				store.Users.Add(user);
			}

			store.Notifications.AddRange(seed.Notifications.Select(n => new Notification
			{
				Id = n.Id, MerchantId = n.MerchantId, Message = n.Message,
				DateSent = now.AddHours(-(n.HoursAgo + 24 * n.DaysAgo))
			}));
			store.QrTokens.AddRange(seed.QrTokens);
			return store;
		}

		private class Seed
		{
			public List<SeedMerchant> Merchants { get; set; }
			public List<SeedMember> Members { get; set; }
			public List<SeedNotification> Notifications { get; set; }
			public List<QrToken> QrTokens { get; set; }
		}

		private class SeedMerchant
		{
			public int Id { get; set; }
			public string Name { get; set; }
			public string About { get; set; }
			public LogoUrls Logos { get; set; }
			public bool HasLeaderboard { get; set; }
			public List<Location> Locations { get; set; }
			public List<Reward> Rewards { get; set; }
			public List<SeedOffer> Offers { get; set; }
			public List<SeedEvent> Events { get; set; }
			public ReferralIncentives ReferralIncentives { get; set; }
		}

		private class SeedOffer
		{
			public string Details { get; set; }
			public string FinePrint { get; set; }
			/// <summary>Null: the offer never expires.</summary>
			public double? DaysFromNow { get; set; }
		}

		private class SeedEvent
		{
			public int Id { get; set; }
			public string Title { get; set; }
			public double DaysFromNow { get; set; }
			public double DurationHours { get; set; }
			public string Address { get; set; }
			public double? Latitude { get; set; }
			public double? Longitude { get; set; }
			public string Details { get; set; }
		}

		private class SeedMember
		{
			public int Id { get; set; }
			public string FirstName { get; set; }
			public string LastName { get; set; }
			public Dictionary<int, int> Points { get; set; } = new Dictionary<int, int>();
		}

		private class SeedNotification
		{
			public int Id { get; set; }
			public int MerchantId { get; set; }
			public string Message { get; set; }
			public double HoursAgo { get; set; }
			public double DaysAgo { get; set; }
		}
	}

	public class Merchant
	{
		public int Id { get; set; }
		public string Name { get; set; }
		public string About { get; set; }
		public LogoUrls Logos { get; set; }
		public bool HasLeaderboard { get; set; }
		public List<Location> Locations { get; set; }
		public List<Reward> Rewards { get; set; }
		public List<Offer> Offers { get; set; }
		public List<Event> Events { get; set; }
		/// <summary>Event id to the text of GET events/{id}.</summary>
		public Dictionary<int, string> EventDetails { get; set; }
		/// <summary>Null when the merchant has no referral programme.</summary>
		public ReferralIncentives ReferralIncentives { get; set; }
	}

	public class User
	{
		public int Id { get; set; }
		/// <summary>Without "+", e.g. "1". Null for seeded leaderboard members.</summary>
		public string CountryCode { get; set; }
		/// <summary>National number, digits only. Null for seeded leaderboard members.</summary>
		public string PhoneNumber { get; set; }
		public string FirstName { get; set; }
		public string LastName { get; set; }
		public DateTime? Birthday { get; set; }
		public string PushId { get; set; }
		/// <summary>Keyed by merchant id.</summary>
		public Dictionary<int, Membership> Memberships { get; } = new Dictionary<int, Membership>();
		public HashSet<string> ClaimedQrTokens { get; } = new HashSet<string>();
	}

	public class Membership
	{
		public int MerchantId { get; set; }
		public int Points { get; set; }
		public int TotalVisits { get; set; }
		public DateTime? LastVisited { get; set; }
		/// <summary>The per-merchant notification setting; true until set otherwise.</summary>
		public bool NotificationsEnabled { get; set; } = true;
	}

	public class QrToken
	{
		public string Token { get; set; }
		public int MerchantId { get; set; }
		public int Amount { get; set; }
	}

	public class Referral
	{
		public int UserId { get; set; }
		public int MerchantId { get; set; }
		public SendReferralsPayload Payload { get; set; }
		public DateTime SentUtc { get; set; }
	}
}
