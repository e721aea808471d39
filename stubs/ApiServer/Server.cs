// Stand-in for the customer web API that can't be had here: the endpoints of
// Valnovik.Mobile/src/Net/ApiClient.cs under "api/customer/", served from the in-memory Store.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using WhiteLabel.Shared.DTOs;
using WhiteLabel.Shared.Models;

namespace Valnovik.ApiServer
{
	public static class Server
	{
		private static readonly object InitLock = new object();
		private static Store _state;

		/// <summary>Created from seed.json on first use and kept for the life of the process.</summary>
		public static Store State { get { lock (InitLock) return _state ??= Store.Load(); } }

		// The app's DateTimeConverter accepts only date tokens, so every DateTime goes out as an
		// ISO 8601 UTC string such as "2026-12-13T10:00:00Z".
		private static readonly JsonSerializerSettings Out = new JsonSerializerSettings
		{
			DateTimeZoneHandling = DateTimeZoneHandling.Utc,
			DateFormatString = "yyyy'-'MM'-'dd'T'HH':'mm':'ss'Z'",
		};
		private static readonly JsonSerializerSettings In = new JsonSerializerSettings { DateTimeZoneHandling = DateTimeZoneHandling.Utc };

		/// <summary>Starts the server on a loopback URL such as "http://127.0.0.1:5080"; returns once it listens.</summary>
		public static async Task<WebApplication> StartAsync(string url)
		{
			_ = State;
			var builder = WebApplication.CreateSlimBuilder(new WebApplicationOptions { ContentRootPath = AppContext.BaseDirectory });
			builder.Logging.SetMinimumLevel(LogLevel.Warning);
			builder.WebHost.UseUrls(url);
			var app = builder.Build();
			app.Use(async (ctx, next) =>
			{
				try { await next(); }
				catch (Exception ex) when (!ctx.Response.HasStarted)
				{
					await Error(500, "The server failed: " + ex.Message).ExecuteAsync(ctx);
				}
			});
			MapEndpoints(app.MapGroup("api/customer"));
			app.MapFallback(() => Error(404, "There is no such API call."));
			await app.StartAsync();
			return app;
		}

		private static void MapEndpoints(RouteGroupBuilder g)
		{
			var s = State;

			On(g, "POST", "account/register", r =>
			{
				var p = r.Read<RegistrationPayload>();
				if (string.IsNullOrEmpty(Store.NormalizeCountryCode(p?.CountryCode)) || string.IsNullOrEmpty(Store.NormalizePhone(p?.PhoneNumber)))
					throw new ApiError(400, "Please enter a country code and phone number.");
				var user = s.FindUser(p.CountryCode, p.PhoneNumber) ?? s.AddUser(p.CountryCode, p.PhoneNumber);
				var token = Convert.ToHexString(RandomNumberGenerator.GetBytes(24)).ToLowerInvariant();
				s.Tokens[token] = user.Id;
				return new RegistrationResult { UserId = user.Id, AuthToken = token, FirstName = user.FirstName, LastName = user.LastName, Birthday = user.Birthday };
			}, auth: false);

			On(g, "POST", "account/profile", r =>
			{
				var p = r.Read<Profile>() ?? throw new ApiError(400, "The profile is missing.");
				r.User.FirstName = p.FirstName;
				r.User.LastName = p.LastName;
				r.User.Birthday = p.Birthday;
				return null;
			});

			// The client puts the push id in the path unescaped, so take everything after "push-id/".
			On(g, "POST", "account/push-id/{*pushId}", r =>
			{
				var id = r.Route("pushId");
				r.User.PushId = string.IsNullOrEmpty(id) ? throw new ApiError(400, "The push id is missing.") : id;
				return null;
			});

			On(g, "GET", "merchants/search/nearby", r =>
			{
				var lat = r.Number("latitude") ?? throw new ApiError(400, "Your location is needed to search nearby.");
				var lon = r.Number("longitude") ?? throw new ApiError(400, "Your location is needed to search nearby.");
				var radius = r.Number("radiusInMeters") ?? 25000;
				return s.Merchants
					.Select(m => (m, near: Nearest(m, lat, lon)))
					.Where(x => x.near.Meters <= radius)
					.OrderBy(x => x.near.Meters)
					.Select(x => SearchResult(x.m, x.near.Location, x.near.Meters))
					.ToList();
			});

			On(g, "GET", "merchants/search/name", r =>
			{
				var name = r.Query("name") ?? "";
				var lat = r.Number("latitude");
				var lon = r.Number("longitude");
				return s.Merchants
					.Where(m => m.Name.Contains(name.Trim(), StringComparison.OrdinalIgnoreCase))
					.OrderBy(m => m.Name, StringComparer.OrdinalIgnoreCase)
					.Select(m =>
					{
						if (lat == null || lon == null)
							return SearchResult(m, m.Locations.FirstOrDefault(), null);
						var near = Nearest(m, lat.Value, lon.Value);
						return SearchResult(m, near.Location, near.Meters);
					})
					.ToList();
			});

			On(g, "GET", "merchants/{id:int}", r =>
			{
				var m = FindMerchant(r.Id());
				return new MerchantDetails { MerchantId = m.Id, Name = m.Name, About = m.About, Locations = m.Locations };
			});

			On(g, "POST", "memberships/{id:int}", r =>
			{
				var m = FindMerchant(r.Id());
				if (r.User.Memberships.ContainsKey(m.Id))
					throw new ApiError(409, $"You are already a member of {m.Name.TrimEnd('.')}.");
				var membership = r.User.Memberships[m.Id] = new Membership { MerchantId = m.Id };
				return Data(m, membership);
			});

			On(g, "DELETE", "memberships/{id:int}", r =>
			{
				var membership = FindMembership(r.User, r.Id());
				r.User.Memberships.Remove(membership.MerchantId);
				return null;
			});

			On(g, "GET", "memberships", r =>
				r.User.Memberships.Values.OrderBy(x => x.MerchantId).Select(x => Data(s.FindMerchant(x.MerchantId), x)).ToList());

			On(g, "GET", "memberships/{id:int}", r =>
			{
				var membership = FindMembership(r.User, r.Id());
				return Data(s.FindMerchant(membership.MerchantId), membership);
			});

			// Rank by points (ties by user id); the top five, plus the caller's own row when lower.
			On(g, "GET", "rewards/leaderboard/{id:int}", r =>
			{
				var m = FindMerchant(r.Id());
				if (!m.HasLeaderboard)
					throw new ApiError(404, $"{m.Name} has no rewards leaderboard.");
				var ranked = s.Users
					.Where(u => u.Memberships.ContainsKey(m.Id))
					.OrderByDescending(u => u.Memberships[m.Id].Points).ThenBy(u => u.Id)
					.Select((u, i) => new RewardsLeaderboardItem { UserId = u.Id, Rank = i + 1, Name = ShortName(u), QualifyingPoints = u.Memberships[m.Id].Points })
					.ToList();
				return ranked.Take(5).Concat(ranked.Skip(5).Where(x => x.UserId == r.User.Id)).ToList();
			});

			On(g, "GET", "events/{id:int}", r =>
			{
				var id = r.Id();
				var m = s.Merchants.FirstOrDefault(x => x.EventDetails.ContainsKey(id)) ?? throw new ApiError(404, "This event could not be found.");
				return new EventDetails { Details = m.EventDetails[id] };
			});

			On(g, "GET", "notifications", r =>
				s.Notifications.Where(n => r.User.Memberships.ContainsKey(n.MerchantId)).OrderByDescending(n => n.DateSent).ToList());

			On(g, "GET", "notifications/settings", r => new NotificationSettings
			{
				Merchants = r.User.Memberships.Values.OrderBy(x => x.MerchantId).Select(x =>
				{
					var m = s.FindMerchant(x.MerchantId);
					return new MerchantNotificationSetting { MerchantId = m.Id, MerchantName = m.Name, MerchantLogoUrl = m.Logos?.Small, IsEnabled = x.NotificationsEnabled };
				}).ToList()
			});

			On(g, "POST", "notifications/settings/{id:int}", r =>
			{
				if (!bool.TryParse(r.Query("isEnabled"), out var enabled))
					throw new ApiError(400, "isEnabled must be True or False.");
				FindMembership(r.User, r.Id()).NotificationsEnabled = enabled;
				return null;
			});

			On(g, "POST", "rewards/qr/claim", r =>
			{
				var token = r.Query("token")?.Trim();
				var qr = s.QrTokens.FirstOrDefault(t => t.Token == token) ?? throw new ApiError(404, "This code is not valid.");
				if (r.User.ClaimedQrTokens.Contains(qr.Token))
					throw new ApiError(400, "You have already claimed this code.");
				var m = FindMerchant(qr.MerchantId);
				if (!r.User.Memberships.TryGetValue(m.Id, out var membership))
					membership = r.User.Memberships[m.Id] = new Membership { MerchantId = m.Id };
				membership.Points += qr.Amount;
				membership.TotalVisits++;
				var now = DateTime.UtcNow;
				membership.LastVisited = new DateTime(now.Ticks - now.Ticks % TimeSpan.TicksPerSecond, DateTimeKind.Utc);
				r.User.ClaimedQrTokens.Add(qr.Token);
				return new RewardsQrResult { Amount = qr.Amount, MerchantName = m.Name };
			});

			On(g, "POST", "referrals/{id:int}/send", r =>
			{
				var m = FindMerchant(r.Id());
				var p = r.Read<SendReferralsPayload>();
				if (p?.PhoneNumbers == null || p.PhoneNumbers.Count == 0)
					throw new ApiError(400, "Please choose at least one phone number to send the referral to.");
				s.Referrals.Add(new Referral { UserId = r.User.Id, MerchantId = m.Id, Payload = p, SentUtc = DateTime.UtcNow });
				return null;
			});

			Merchant FindMerchant(int id) => s.FindMerchant(id) ?? throw new ApiError(404, "This merchant could not be found.");

			Membership FindMembership(User user, int merchantId) =>
				user.Memberships.TryGetValue(merchantId, out var x) ? x
				: throw new ApiError(404, s.FindMerchant(merchantId) is Merchant m ? $"You are not a member of {m.Name.TrimEnd('.')}." : "This merchant could not be found.");
		}

		/// <summary>
		/// Maps one call: reads the body, then under the store lock checks the bearer token and runs
		/// the handler. A returned object goes out as JSON, null as an empty 200, an ApiError as its
		/// status with { "message": ... }.
		/// </summary>
		private static void On(RouteGroupBuilder g, string method, string pattern, Func<Call, object> handler, bool auth = true)
		{
			g.MapMethods(pattern, new[] { method }, async (HttpContext ctx) =>
			{
				var body = await new StreamReader(ctx.Request.Body, Encoding.UTF8).ReadToEndAsync();
				lock (State.Sync)
				{
					var header = ctx.Request.Headers.Authorization.ToString();
					var token = header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) ? header.Substring(7).Trim() : null;
					var user = token != null && State.Tokens.TryGetValue(token, out var id) ? State.FindUser(id) : null;
					if (auth && user == null)
						return Error(401, token == null ? "Please sign in first." : "Your session has expired. Please sign in again.");
					try
					{
						var result = handler(new Call(ctx, user, body));
						return result == null ? Results.Ok() : Results.Text(JsonConvert.SerializeObject(result, Out), "application/json", Encoding.UTF8);
					}
					catch (ApiError e)
					{
						return Error(e.Status, e.Message);
					}
				}
			});
		}

		private static IResult Error(int status, string message) =>
			Results.Text(JsonConvert.SerializeObject(new { message }), "application/json", Encoding.UTF8, status);

		private static MembershipData Data(Merchant m, Membership x) => new MembershipData
		{
			MerchantId = m.Id,
			MerchantName = m.Name,
			MerchantLogoUrls = m.Logos,
			TotalVisits = x.TotalVisits,
			LastVisited = x.LastVisited,
			Rewards = new MembershipRewards { PointBalance = x.Points, HasLeaderboard = m.HasLeaderboard, Items = m.Rewards },
			Offers = m.Offers,
			Events = m.Events,
			ReferralIncentives = m.ReferralIncentives,
		};

		private static MerchantSearchResult SearchResult(Merchant m, Location location, double? meters) => new MerchantSearchResult
		{
			MerchantId = m.Id,
			MerchantName = m.Name,
			LogoUrl = m.Logos?.Small,
			Address = location?.Address,
			Distance = meters.HasValue ? Math.Round(meters.Value, 1) : (double?)null,
		};

		private static string ShortName(User u)
		{
			var first = string.IsNullOrWhiteSpace(u.FirstName) ? "Member" : u.FirstName.Trim();
			return string.IsNullOrWhiteSpace(u.LastName) ? first : $"{first} {char.ToUpperInvariant(u.LastName.Trim()[0])}.";
		}

		/// <summary>The merchant's location nearest the point; Meters is +infinity when none has coordinates.</summary>
		private static (Location Location, double Meters) Nearest(Merchant m, double lat, double lon) =>
			m.Locations
				.Select(l => (l, l.Latitude.HasValue && l.Longitude.HasValue ? Haversine(lat, lon, l.Latitude.Value, l.Longitude.Value) : double.PositiveInfinity))
				.OrderBy(x => x.Item2)
				.DefaultIfEmpty((null, double.PositiveInfinity))
				.First();

		public static double Haversine(double lat1, double lon1, double lat2, double lon2)
		{
			const double EarthRadius = 6371000;
			double Rad(double deg) => deg * Math.PI / 180;
			var a = Math.Pow(Math.Sin(Rad(lat2 - lat1) / 2), 2)
				+ Math.Cos(Rad(lat1)) * Math.Cos(Rad(lat2)) * Math.Pow(Math.Sin(Rad(lon2 - lon1) / 2), 2);
			return 2 * EarthRadius * Math.Asin(Math.Min(1, Math.Sqrt(a)));
		}

		private sealed class ApiError : Exception
		{
			public int Status { get; }
			public ApiError(int status, string message) : base(message) { Status = status; }
		}

		/// <summary>One request as a handler sees it.</summary>
		private sealed class Call
		{
			private readonly HttpContext _ctx;
			private readonly string _body;
			public User User { get; }

			public Call(HttpContext ctx, User user, string body) { _ctx = ctx; User = user; _body = body; }

			/// <summary>A decoded query value; an empty value ("latitude=") counts as absent.</summary>
			public string Query(string name)
			{
				var value = _ctx.Request.Query[name].ToString();
				return string.IsNullOrEmpty(value) ? null : value;
			}

			/// <summary>A number in the invariant form ("43.6"); any other form is a bad request.</summary>
			public double? Number(string name)
			{
				var value = Query(name);
				if (value == null)
					return null;
				return double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out var d) && !double.IsNaN(d)
					? d : throw new ApiError(400, $"The value of '{name}' is not a number.");
			}

			public string Route(string name) => _ctx.Request.RouteValues[name]?.ToString();
			public int Id() => int.Parse(Route("id"), CultureInfo.InvariantCulture);

			public T Read<T>()
			{
				try { return string.IsNullOrWhiteSpace(_body) ? default : JsonConvert.DeserializeObject<T>(_body, In); }
				catch (JsonException) { throw new ApiError(400, "The request body is not valid JSON."); }
			}
		}
	}
}
