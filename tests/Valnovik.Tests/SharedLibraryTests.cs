/*
 * Calls the shared utilities directly, without the app or the server. It covers country code
 * lookup by code and by region and the cleaned dial code. It also covers phone number validation,
 * formatting and parsing, region lookup by code, and base-36 encoding.
 */
using System;
using WhiteLabel.Shared.Util;
using Xunit;

namespace Valnovik.Tests
{
	public class SharedLibraryTests
	{
		[Fact]
		public void CountryCodeUtil_FindsByCodeAndRegion_AndByRegionAlone()
		{
			// "1" is shared by CA and US: the pair picks the one asked for.
			Assert.Equal("United States", CountryCodeUtil.Find("1", "US").Name);
			Assert.Equal("Canada", CountryCodeUtil.Find("1", "CA").Name);
			// A code with a local prefix is found by its full dashed form.
			Assert.Equal("1-829", CountryCodeUtil.Find("1-829", "DO").Code);
			Assert.Null(CountryCodeUtil.Find("999", "US"));

			// DO has three codes: the region alone gives one of them, always the first in Values.
			var dominican = CountryCodeUtil.Find("DO");
			Assert.Equal("DO", dominican.RegionCode);
			// The same reference as the first Values entry for DO.
			Assert.Same(CountryCodeUtil.Values.Find(m => m.RegionCode == "DO"), dominican);
			Assert.Null(CountryCodeUtil.Find("ZZ"));
		}

		[Fact]
		public void CountryCode_CleanedCode_DropsTheLocalPrefix()
		{
			// CleanedCode keeps only the part before the dash.
			Assert.Equal("1", CountryCodeUtil.Find("1-684", "AS").CleanedCode);
			Assert.Equal("44", CountryCodeUtil.Find("44-1481", "GG").CleanedCode);
			Assert.Equal("44", CountryCodeUtil.Find("44", "GB").CleanedCode);
			// ToString gives the name followed by the code in parentheses with a plus sign.
			Assert.Equal("United States (+1)", CountryCodeUtil.Find("1", "US").ToString());
		}

		[Fact]
		public void PhoneNumberUtil_GoodAndBadInput()
		{
			Assert.True(PhoneNumberUtil.Validate("2085551212", "US"));
			Assert.False(PhoneNumberUtil.Validate("12", "US"));
			Assert.False(PhoneNumberUtil.Validate("not a number", "US"));

			Assert.Equal("(208) 555-1212", PhoneNumberUtil.Format("1", "2085551212"));
			// A dashed code gives an empty string instead of a formatted number.
			Assert.Equal(string.Empty, PhoneNumberUtil.Format("1-684", "6336221234"));

			var parsed = PhoneNumberUtil.Parse("+44 20 7946 0018", "US");
			Assert.True(parsed.IsValidNumber);
			Assert.Equal(44, parsed.CountryCode);
			Assert.Equal(2079460018L, parsed.NationalNumber);
			var bad = PhoneNumberUtil.Parse("abc", "US");
			Assert.False(bad.IsPossibleNumber);
			// Unparseable input has no country code.
			Assert.Null(bad.CountryCode);

			Assert.Equal("US", PhoneNumberUtil.GetRegionCode("1"));
			Assert.Equal("GB", PhoneNumberUtil.GetRegionCode("44"));
			// A dashed code makes GetRegionCode throw FormatException.
			Assert.Throws<FormatException>(() => PhoneNumberUtil.GetRegionCode("1-684"));

			var example = PhoneNumberUtil.GetExample("44");
			Assert.Matches("^[0-9]+$", example);
			// The example is digits only and valid for the region that code maps to.
			Assert.True(PhoneNumberUtil.Validate(example, "GB"));
		}

		[Fact]
		public void Base36_Encode()
		{
			Assert.Equal("0", Base36.Encode(0));
			Assert.Equal("1Z", Base36.Encode(71));
			// 36 × 36 − 1 = 1295 is the largest two-digit value, and 71 = 1 × 36 + 35 encodes as
			// 1Z.
			Assert.Equal("ZZ", Base36.Encode(36 * 36 - 1));
		}
	}
}
