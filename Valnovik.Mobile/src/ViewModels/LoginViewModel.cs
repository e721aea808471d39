/*
 * Drives sign-in by phone number in three steps. RequestVerificationCode checks the number and
 * asks the verification service for a code. ValidateVerificationCode checks the entered code,
 * registers through the API client and stores the returned identity in settings. SetUserProfile
 * sends the names and birthday. Each step runs off the UI thread inside a busy scope and raises
 * its event on the main thread only when its task succeeds. _verificationRequestId ties the steps
 * together: the request step sets it, and the check and registration calls send it.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;
using WhiteLabel.Shared.Util;
using WhiteLabel.Shared.Models;
using WhiteLabel.Shared.Services;
using Valnovik.Mobile.Helpers;
using Valnovik.Mobile.Net;
using Valnovik.Mobile.Services;
using Valnovik.Mobile.Types;
using Valnovik.Mobile.Settings;
using Strings = Valnovik.Mobile.Resources.Strings;
using Xamarin.Forms;

namespace Valnovik.Mobile.ViewModels
{
    public class LoginViewModel : BaseViewModel
    {
        public static readonly BindableProperty CountryCodeValuesProperty =
            BindableProperty.Create (nameof (CountryCodeValues), typeof (List<CountryCode>), typeof (LoginViewModel));

        public static readonly BindableProperty CountryCodeProperty =
            BindableProperty.Create (nameof (CountryCode), typeof (CountryCode), typeof (LoginViewModel));

        public static readonly BindableProperty PhoneNumberProperty =
            BindableProperty.Create (nameof (PhoneNumber), typeof (string), typeof (LoginViewModel), string.Empty);

        public static readonly BindableProperty CanRequestCodeProperty =
            BindableProperty.Create (nameof (CanRequestCode), typeof (bool), typeof (LoginViewModel), true);

        public static readonly BindableProperty CodeProperty =
            BindableProperty.Create (nameof (Code), typeof (string), typeof (LoginViewModel), string.Empty);

        public static readonly BindableProperty FirstNameProperty =
			BindableProperty.Create (nameof (FirstName), typeof (string), typeof (LoginViewModel), string.Empty);

        public static readonly BindableProperty LastNameProperty =
			BindableProperty.Create (nameof (LastName), typeof (string), typeof (LoginViewModel), string.Empty);

        public static readonly BindableProperty BirthdayProperty =
            BindableProperty.Create (nameof (Birthday), typeof (DateTime?), typeof (LoginViewModel));

        /// <summary>
        /// This holds the id from the last successful code request and is null before the first
        /// one. Before a new request it is used to cancel the previous one.
        /// </summary>
        string _verificationRequestId;

        readonly IApiClient _client;
        readonly IMobileVerificationService _service;
        readonly IAppSettings _settings;

        public List<CountryCode> CountryCodeValues
        {
            get { return (List<CountryCode>)GetValue (CountryCodeValuesProperty); }
            set { SetValue (CountryCodeValuesProperty, value); }
        }

        public CountryCode CountryCode
        {
            get { return (CountryCode)GetValue (CountryCodeProperty); }
			set { SetValue (CountryCodeProperty, value); }
        }

        public string PhoneNumber
        {
            get { return (string) GetValue (PhoneNumberProperty); }
            set { SetValue (PhoneNumberProperty, value); }
        }

        public bool CanRequestCode
        {
            get { return (bool)GetValue (CanRequestCodeProperty); }
            set { SetValue (CanRequestCodeProperty, value); }
        }

        public string Code
        {
            get { return (string) GetValue (CodeProperty); }
            set { SetValue (CodeProperty, value); }
        }

        public string FirstName
        {
            get { return (string)GetValue (FirstNameProperty); }
            set { SetValue (FirstNameProperty, value); }
        }

        public string LastName
        {
            get { return (string)GetValue (LastNameProperty); }
            set { SetValue (LastNameProperty, value); }
        }

		public DateTime? Birthday
		{
			get { return (DateTime?) GetValue (BirthdayProperty); }
			set { SetValue (BirthdayProperty, value); }
		}

        /// <summary>
        /// The cleaned country code is prefixed to the raw number with no separator; if CleanedCode
        /// were "1" and PhoneNumber "5551234567", the result would be "15551234567".
        /// </summary>
        string FormattedPhoneNumber
        {
            get { return $"{CountryCode.CleanedCode}{PhoneNumber}"; }
        }

		public event EventHandler VerificationCodeRequested;
		public event EventHandler VerificationCodeValidated;
        public event EventHandler UserProfileSet;

        public LoginViewModel (IViewModelHandler handler, IApiClient client, IMobileVerificationService service, IAppSettings settings)
            : base (handler)
        {
            // The picker list is sorted by Title. The entry whose RegionCode is "US" is the
            // default, and First throws if no such entry exists.
            CountryCodeValues = CountryCodeUtil.Values.OrderBy (m => m.Title).ToList ();
            CountryCode = CountryCodeValues.First (m => m.RegionCode == "US");

            _client = client;
            _service = service;
            _settings = settings;

            // HACK: pre-cache phone library meta data
            Task.Run (() => PhoneNumberUtil.Parse ("2085551212", "US"));
        }

        /// <summary>
        /// On success this disables CanRequestCode for 30 seconds and then raises
        /// VerificationCodeRequested. An invalid number or a failed request raises no event and
        /// starts no cooldown.
        /// </summary>
        public async Task RequestVerificationCode ()
        {
            await Task.Run (async () =>
            {
                using (new BusyScope (this, setBusy: true))
                {
                    if (!ValidatePhoneNumber ())
                    {
                        DisplayInvalidPhoneNumberAlert ();
                        return;
                    }

                    // When Run.SafelyAsync returns false, the method leaves here, so the cooldown
                    // and the event below are skipped.
                    if (!await Run.SafelyAsync (RequestVerificationCodeTask)) { return; }
                }

                // The timer callback returns false, so it fires only once and re-enables
                // requesting after 30 seconds.
                Device.BeginInvokeOnMainThread (() => CanRequestCode = false);
                Device.StartTimer (TimeSpan.FromSeconds (30), () =>
                {
                    CanRequestCode = true;
                    return false;
                });

                // The busy scope has already been disposed by this point, so the event fires after
                // the busy state ends.
                Device.BeginInvokeOnMainThread (() => { VerificationCodeRequested?.Invoke (this, null); });
            });
        }


        public async Task ValidateVerificationCode ()
        {
            await Task.Run (async () =>
            {
                // An empty code shows an alert and returns before any busy scope or service call.
                if (string.IsNullOrEmpty (Code))
                {
                    Device.BeginInvokeOnMainThread (() =>
                    {
                        InvokeDisplayAlert (Strings.Alert_Title_Generic, Strings.Error_VerificationCodeNotEntered, Strings.Common_OK);
                    });
                    return;
                }

                using (new BusyScope (this, setBusy: true))
                {
                    // A failed check or registration returns here, so VerificationCodeValidated is
                    // raised only after settings have been written.
                    if (!await Run.SafelyAsync (ValidateVerificationCodeTask)) { return; }
                }

                // go back to main thread to raise event
                Device.BeginInvokeOnMainThread (() =>
                {
                    VerificationCodeValidated?.Invoke (this, null);
                });
            });
        }

        public async Task SetUserProfile ()
        {
            await Task.Run (async () =>
            {
                using (new BusyScope (this, setBusy: true))
                {
                    // When SetUserProfileTask fails, UserProfileSet is not raised and the stored
                    // names stay unchanged.
                    if (!await Run.SafelyAsync (SetUserProfileTask)) { return; }
                }
                
                Device.BeginInvokeOnMainThread (() =>
                {
                    UserProfileSet?.Invoke (this, null);
                });
            });
        }

        /// <summary>
        /// A null or empty number fails before parsing. Otherwise the national number is parsed
        /// against the selected country's region code and must pass IsValidNumber.
        /// </summary>
        bool ValidatePhoneNumber ()
        {
            // Check empty
            if (string.IsNullOrEmpty (PhoneNumber)) { return false; }

            // Parse for invalid characters
            var phoneNumber = PhoneNumberUtil.Parse (PhoneNumber, CountryCode.RegionCode);

            // Check is actual phone number
            if (!phoneNumber.IsValidNumber) { return false; }

            return true;
        }

        void DisplayInvalidPhoneNumberAlert ()
        {
            var message = Strings.Error_InvalidPhoneNumber;

            // An example is appended after a blank line, using the expected-format string, only
            // when one is available.
            var phoneNumberExample = PhoneNumberUtil.GetExample (CountryCode.CleanedCode);
            if (phoneNumberExample != null)
            {
                message += "\n\n";
                message += string.Format (Strings.Error_InvalidPhoneNumberExpectedFormat, phoneNumberExample);
            }

            Device.BeginInvokeOnMainThread (() =>
            {
                InvokeDisplayAlert (Strings.Alert_Title_Generic, message);
            });
        }

        /// <summary>
        /// Any previous request is cancelled before a new one is made.
        /// NotCancelableVerificationException is reported to metrics and then ignored, so the new
        /// request still goes ahead. ConcurrentVerificationException, whether thrown by the cancel
        /// or by the request, becomes an ApplicationException with a user-facing message; other
        /// exceptions propagate to the caller.
        /// </summary>
        async Task RequestVerificationCodeTask ()
        {
            try
            {
                if (!string.IsNullOrEmpty (_verificationRequestId))
                {
                    try
                    {
                        await _service.CancelVerificationRequest (_verificationRequestId);
                    }
                    catch (NotCancelableVerificationException e)
                    {
                        Metrics.ReportException (e);
                    }
                }

                // The stored id is replaced only when the request returns; if it throws, the
                // previous id is kept.
                _verificationRequestId = await _service.RequestVerificationCode (FormattedPhoneNumber, Strings.App_Name);
            }
            catch (ConcurrentVerificationException)
            {
                throw new Valnovik.Mobile.Types.ApplicationException (Strings.Error_ConcurrentVerificationRequestsNotAllowed);
            }
        }

        async Task ValidateVerificationCodeTask ()
        {
            try
			{
				await _service.CheckVerificationCode (FormattedPhoneNumber, Code, _verificationRequestId);
			}
			catch (VerificationException e)
			{
				// A non-HTTP verification failure is treated as a wrong code and shown with the
				// invalid-code message, while HTTP errors are rethrown unchanged.
				if (!e.IsHttpError)
				{
					throw new Valnovik.Mobile.Types.ApplicationException (Strings.Error_InvalidVerificationCode);
				}
				else
				{
					throw;
				}
			}

			// Registration runs only after the code check succeeds. It sends the cleaned country
			// code and the raw number separately rather than FormattedPhoneNumber.
			var registrationResult = await _client.RegisterAsync (CountryCode.CleanedCode, PhoneNumber, _verificationRequestId);

            // Set settings
            _settings.UserCountryCode = CountryCode.CleanedCode;
			_settings.UserPhoneNumber = PhoneNumber;
            _settings.UserFirstName = registrationResult.FirstName;
            _settings.UserLastName = registrationResult.LastName;
			_settings.UserId = registrationResult.UserId;
			_settings.UserAuthToken = registrationResult.AuthToken;

            // The bindable fields are set on the main thread, so the profile step starts from the
            // names and birthday that registration returned.
            Device.BeginInvokeOnMainThread (() =>
            {
                FirstName = registrationResult.FirstName;
                LastName = registrationResult.LastName;
                Birthday = registrationResult.Birthday;
            });
        }

        async Task SetUserProfileTask ()
		{
          	// Birthday?.Date drops the time of day, and a null birthday is sent as null. Settings
          	// are updated only after the server call returns without throwing.
          	await _client.SetProfileAsync (FirstName, LastName, Birthday?.Date);
			_settings.UserFirstName = FirstName;
			_settings.UserLastName = LastName;
		}
	}
}
