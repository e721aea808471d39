/*
 * Wraps the shared libphonenumber PhoneNumberUtil to validate, parse and format numbers and
 * produce example numbers. Most methods turn parse failures into false, an empty string or an
 * empty PhoneNumber. GetExample and GetRegionCode let exceptions through.
 */
using System;
using PNU = PhoneNumbers.PhoneNumberUtil;
using System.Text.RegularExpressions;
using PhoneNumbers;

namespace WhiteLabel.Shared.Util
{
	public static class PhoneNumberUtil
	{
		public static PNU Instance { get; } = PNU.GetInstance();

		public static bool Validate(string phoneNumber, string regionCode)
		{
			try
			{
				var number = Instance.Parse(phoneNumber, regionCode);
				return Instance.IsValidNumber(number);
			}
			catch (NumberParseException)
			{
				return false;
			}
		}

		public static string Format(string countryCode, string phoneNumber)
		{
			try
			{
				var regionCode = GetRegionCode(countryCode);
				// The dial code is prepended to the digits, so "44" and "2071234567" are parsed
				// together as "442071234567". The catch-all below returns an empty string for any
				// failure, including a non-numeric countryCode.
				var number = Instance.Parse($"{countryCode}{phoneNumber}", regionCode);
				return Instance.Format(number, PhoneNumberFormat.NATIONAL);
			}
			catch
			{
				return String.Empty;
			}
		}

		public static PhoneNumber Parse(string phoneNumber, string regionCode)
		{
			try
			{
				var number = Instance.ParseAndKeepRawInput(phoneNumber, regionCode);
				return new PhoneNumber
				{
					RawInput = number.RawInput,
					IsPossibleNumber = Instance.IsPossibleNumber(number),
					IsValidNumber = Instance.IsValidNumber(number),
					CountryCode = number.CountryCode,
					NationalNumber = (long)number.NationalNumber,
					FormattedNumber = Instance.Format(number, PhoneNumberFormat.NATIONAL)
				};
			}
			catch
			{
				return new PhoneNumber();
			}
		}

		public static string GetExample(string countryCode)
		{
			var regionCode = GetRegionCode(countryCode);
			var number = Instance.GetExampleNumber(regionCode);
			if (number == null)
				return null;

			// E164 output is "+", then the dial code, then the national digits. The capture group
			// keeps only the digits after the dial code.
			return Regex.Match(Instance.Format(number, PhoneNumberFormat.E164), $"\\+{countryCode}(\\d+)").Result("$1");
		}

		public static string GetRegionCode(string countryCode)
		{
			// Int32.Parse throws a FormatException for non-numeric text such as "1-684".
			return Instance.GetRegionCodeForCountryCode(Int32.Parse(countryCode));
		}
	}

	public class PhoneNumber
	{
		public string RawInput { get; set; }
		public bool IsPossibleNumber { get; set; }
		public bool IsValidNumber { get; set; }
		public int? CountryCode { get; set; }
		public long? NationalNumber { get; set; }
		public string FormattedNumber { get; set; }
	}
}
