/*
 * Client for the backend API. Each public method builds a relative path with an api-version query,
 * sends it through one shared HttpClient with compression enabled, and turns the JSON reply into a
 * DTO. SendAsync is the single point that attaches the bearer token, applies the optional
 * cancellation token and maps failures to exceptions. An error response becomes
 * ApplicationException carrying the server's message. Other faults are reported to Metrics and
 * wrapped in ApiClientException, while cancellations pass through unchanged.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Valnovik.Mobile.Services;
using Valnovik.Mobile.Types;
using WhiteLabel.Shared.DTOs;
using ApplicationException = Valnovik.Mobile.Types.ApplicationException;

namespace Valnovik.Mobile.Net
{
	public class ApiClient : IApiClient
	{
		/// <summary>
		/// All instances share this one HttpClient, so connections are reused; its settings are
		/// fixed in the static constructor.
		/// </summary>
		private static readonly HttpClient SharedClient = GzipHttpClient.Create();
		private const string ApiVersion = "0.9";

		private ICancellationTokenSource _cancellationTokenSource;
		private readonly IAuthTokenProvider _authTokenProvider;

		/// <summary>
		/// Runs before any request, which matters because HttpClient rejects changes to BaseAddress
		/// and Timeout once it has sent a request; VALNOVIK_API_URL overrides the built-in base
		/// address.
		/// </summary>
		static ApiClient()
		{
			SharedClient.BaseAddress = new Uri(Environment.GetEnvironmentVariable("VALNOVIK_API_URL") ?? "https://api.example/api/customer/");
			SharedClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
			SharedClient.Timeout = TimeSpan.FromSeconds(30);
		}

		public ApiClient(IAuthTokenProvider authTokenProvider)
		{
			_authTokenProvider = authTokenProvider;
		}

		public async Task<RegistrationResult> RegisterAsync(string countryCode, string phoneNumber, string verificationRequestId)
		{
			return await PostAsync<RegistrationResult>(CreatePathAndQuery("account/register", urlEncode: true), new RegistrationPayload
			{
				CountryCode = countryCode,
				PhoneNumber = phoneNumber,
				VerificationRequestId = verificationRequestId
			});
		}

		public async Task SetProfileAsync(string firstName, string lastName, DateTime? birthday)
		{
			await PostAsync(CreatePathAndQuery("account/profile", urlEncode: true), new Profile
			{
				FirstName = firstName,
				LastName = lastName,
				Birthday = birthday
			});
		}

		public async Task SetPushIdAsync(string pushId)
		{
			// urlEncode only affects query arguments, so pushId enters the path as given.
			await PostAsync(CreatePathAndQuery($"account/push-id/{pushId}", urlEncode: true));
		}

		public void SetCancellationTokenSource(ICancellationTokenSource source)
		{
			// SendAsync reads the source for each request, so a new source applies only to later
			// calls.
			_cancellationTokenSource = source;
		}

		public async Task<List<MerchantSearchResult>> SearchMerchantsNearbyAsync(double latitude, double longitude, double radiusInMeters)
		{
			return await GetAsync<List<MerchantSearchResult>>(CreatePathAndQuery("merchants/search/nearby", new { latitude, longitude, radiusInMeters }));
		}

		public async Task<List<MerchantSearchResult>> SearchMerchantsByNameAsync(string name, double? latitude, double? longitude)
		{
			return await GetAsync<List<MerchantSearchResult>>(CreatePathAndQuery("merchants/search/name", new { name, latitude, longitude }));
		}

		public async Task<MerchantDetails> GetMerchantDetailsAsync(int merchantId)
		{
			return await GetAsync<MerchantDetails>(CreatePathAndQuery($"merchants/{merchantId}"));
		}

		public async Task<MembershipData> AddMembershipAsync(int merchantId)
		{
			// Adding and reading a membership share the memberships/{merchantId} path and differ
			// by POST versus GET; DELETE cancels it.
			return await PostAsync<MembershipData>(CreatePathAndQuery($"memberships/{merchantId}"));
		}

		public async Task CancelMembershipAsync(int merchantId)
		{
			await DeleteAsync(CreatePathAndQuery($"memberships/{merchantId}"));
		}

		public async Task<List<MembershipData>> GetAllMembershipDataAsync()
		{
			return await GetAsync<List<MembershipData>>(CreatePathAndQuery("memberships"));
		}

		public async Task<MembershipData> GetMembershipDataAsync(int merchantId)
		{
			return await GetAsync<MembershipData>(CreatePathAndQuery($"memberships/{merchantId}"));
		}

		public async Task<List<RewardsLeaderboardItem>> GetRewardsLeaderboardAsync(int merchantId)
		{
			return await GetAsync<List<RewardsLeaderboardItem>>(CreatePathAndQuery($"rewards/leaderboard/{merchantId}"));
		}

		public async Task<EventDetails> GetEventDetailsAsync(int eventId)
		{
			return await GetAsync<EventDetails>(CreatePathAndQuery($"events/{eventId}"));
		}

		public async Task<List<Notification>> GetNotificationsAsync()
		{
			return await GetAsync<List<Notification>>(CreatePathAndQuery("notifications"));
		}

		public async Task<NotificationSettings> GetNotificationSettingsAsync()
		{
			return await GetAsync<NotificationSettings>(CreatePathAndQuery("notifications/settings"));
		}

		public async Task SetNotificationSettings(int merchantId, bool isEnabled)
		{
			await PostAsync(CreatePathAndQuery($"notifications/settings/{merchantId}", new { isEnabled }));
		}

		public async Task<RewardsQrResult> ClaimPointsFromQrAsync(string token)
		{
			return await PostAsync<RewardsQrResult>(CreatePathAndQuery("rewards/qr/claim", new { token }));
		}

		public async Task SendReferralsAsync(int merchantId, SendReferralsPayload payload)
		{
			await PostAsync(CreatePathAndQuery($"referrals/{merchantId}/send"), payload);
		}

		/// <summary>
		/// Example: path "merchants/search/nearby" with new { latitude = 1.5, longitude = -2 }
		/// gives "merchants/search/nearby?api-version=…&amp;latitude=1.5&amp;longitude=-2". Values
		/// use the invariant culture, so decimals keep a dot, and a null value yields an empty
		/// "name=" pair.
		/// </summary>
		private string CreatePathAndQuery(string path, object args = null, bool urlEncode = true)
		{
			var queryStringBuilder = new StringBuilder(path);
			queryStringBuilder.Append($"?api-version={ApiVersion}");

			if (args != null)
			{
				// Reads the anonymous object's own public properties, and their names become the
				// query keys as written.
				foreach (var prop in args.GetType().GetTypeInfo().DeclaredProperties)
				{
					var valueString = Convert.ToString(prop.GetValue(args), CultureInfo.InvariantCulture);
					queryStringBuilder.Append($"&{prop.Name}={(urlEncode ? WebUtility.UrlEncode(valueString) : valueString)}");
				}
			}
			return queryStringBuilder.ToString();
		}

		private async Task<string> GetAsync(string path)
		{
			var request = new HttpRequestMessage(HttpMethod.Get, path);
			return await SendAsync(request);
		}

		private async Task<T> GetAsync<T>(string path)
		{
			var response = await GetAsync(path);
			return DeserializeResponse<T>(response);
		}

		private async Task<string> PostAsync(string path, object payload = null)
		{
			var request = new HttpRequestMessage(HttpMethod.Post, path);
			// With no payload the body is the JSON literal null.
			request.Content = new StringContent(JsonConvert.SerializeObject(payload), new UTF8Encoding(), "application/json");
			return await SendAsync(request);
		}

		private async Task<T> PostAsync<T>(string path, object payload = null) where T : class
		{
			var response = await PostAsync(path, payload);
			return DeserializeResponse<T>(response);
		}

		private async Task<string> DeleteAsync(string path)
		{
			var request = new HttpRequestMessage(HttpMethod.Delete, path);
			return await SendAsync(request);
		}

		private async Task<T> DeleteAsync<T>(string path) where T : class
		{
			var response = await DeleteAsync(path);
			return DeserializeResponse<T>(response);
		}

		private async Task<string> SendAsync(HttpRequestMessage request)
		{
			try
			{
				// The token is read for each request, so a changed token takes effect on the next
				// call; an empty token sends no Authorization header.
				var authToken = _authTokenProvider.AuthToken;

				if (!string.IsNullOrEmpty(authToken))
				{
					request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", authToken);
				}

				var cancellationToken = _cancellationTokenSource?.GetCancellationToken() ?? System.Threading.CancellationToken.None;
				using (var response = await SharedClient.SendAsync(request, cancellationToken))
				{
					var content = await response.Content.ReadAsStringAsync();

					// The body is read first so an error response's JSON Message can be passed on.
					// An empty body gives a null message, and a non-JSON body throws during
					// parsing and is wrapped below.
					if (!response.IsSuccessStatusCode)
					{
						var message = JsonConvert.DeserializeAnonymousType(content, new { Message = string.Empty })?.Message;
						throw new ApplicationException(message);
					}

					return content;
				}
			}
			catch (Exception ex) when (!(ex is TaskCanceledException || ex is ApplicationException))
			{
				// The filter lets cancellations, including HttpClient timeouts, and the
				// ApplicationException above propagate untouched; anything else is reported once
				// and wrapped.
				Metrics.ReportException(ex);
				throw new ApiClientException(ex);
			}
		}

		private static T DeserializeResponse<T>(string response)
		{
			// An empty body yields default(T), which is null for DTOs and lists.
			if (string.IsNullOrEmpty(response))
			{
				return default(T);
			}

			// DateTimeConverter marks every parsed date as UTC.
			return JsonConvert.DeserializeObject<T>(response, new DateTimeConverter());
		}
	}

	/// <summary>
	/// Wraps transport and parsing failures; the message is null, so the base Exception supplies
	/// its default text.
	/// </summary>
	public class ApiClientException : Exception
	{
		public ApiClientException(Exception innerException) : base(null, innerException) { }
	}
}
