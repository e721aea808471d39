/*
 * Holds a fixed table of telephone dial codes, each paired with a two-letter region code and a
 * display name, and answers lookups against it. The table is built on the first read of Values,
 * sorted by each entry's hash code, and cached in a static field that both Find overloads read.
 * The two-argument Find binary-searches that sorted list, so its results depend on the sort order.
 * The one-argument Find scans the list front to back and does not depend on the order. Dial codes
 * are kept as text, and some carry a hyphenated second part, so they are not all plain numbers.
 */
using System.Linq;
using System.Collections.Generic;
using WhiteLabel.Shared.Models;

namespace WhiteLabel.Shared.Util
{
	/// <summary>
	/// Several dial codes are shared by more than one region: "1" is listed for both CA and US,
	/// "61" for AU, CX and CC, and "7" for KZ and RU. Some regions also have more than one dial
	/// code: DO has three and PR has two. So neither field alone picks out a single row, which is
	/// why the exact lookup takes both the dial code and the region code.
	/// </summary>
	public static class CountryCodeUtil
	{
		/// <summary>
		/// Starts null and is filled by the Values getter on first read. Nothing here resets it, so
		/// that same list instance is returned on every later read.
		/// </summary>
		private static List<CountryCode> _values;

		/// <summary>
		/// Returns the entry matching both codes, or null. List.BinarySearch without a comparer
		/// orders items by CountryCode's default comparison, and it only finds entries reliably
		/// when the list is already sorted in that same order. CreateValues sorts by GetHashCode,
		/// so CountryCode's comparison and its hash code must rank entries the same way. If they
		/// disagree, a lookup can miss a row that is present. For example, Find("1", "CA") could
		/// return null even though Canada is in the table.
		/// </summary>
		public static CountryCode Find(string countryCode, string regionCode)
		{
			// The probe's name is null, so the match depends only on how CountryCode compares
			// itself. BinarySearch returns a negative index when nothing matches, which gives null.
			var index = Values.BinarySearch(new CountryCode(countryCode, regionCode, null));
			// A negative result is the bitwise complement of an insertion point rather than a
			// position, so it must never be used to index Values.
			return index >= 0 ? Values[index] : null;
		}

		/// <summary>
		/// Performs a linear scan and returns the first entry whose RegionCode equals the argument,
		/// or null when none does. String equality is ordinal and case-sensitive, so "us" does not
		/// find "US". Regions listed more than once return whichever of their rows comes first in
		/// the hash-code order, not the written order. For example, Find("DO") yields one of the
		/// "1-809", "1-829" or "1-849" rows, and Find("PR") one of the two Puerto Rico rows.
		/// </summary>
		public static CountryCode Find(string regionCode) => Values.FirstOrDefault(m => m.RegionCode == regionCode);

		/// <summary>
		/// Builds the table lazily and caches it in _values. Callers receive the cached list
		/// itself, not a copy. Adding, removing or reordering items through this property therefore
		/// changes what both Find overloads see, and it can break the sorted order that the binary
		/// search depends on.
		/// </summary>
		public static List<CountryCode> Values => _values ?? (_values = CreateValues());

		/// <summary>
		/// Declares the rows in name order, then reorders them by CountryCode.GetHashCode so the
		/// two-argument Find can binary-search the result. OrderBy is a stable sort, so rows with
		/// equal hash codes keep their written order relative to each other. A new row can be
		/// inserted anywhere in the literal, because the final sort places it. It is only found by
		/// the binary search if CountryCode's hash code and its comparison stay consistent.
		/// </summary>
		private static List<CountryCode> CreateValues()
		{
			// Each row is built from a dial code, a region code and a display name, in that order.
			// Dial codes are written without a leading plus. Some include a hyphenated second
			// part, such as "1-684" for American Samoa or "44-1481" for Guernsey. Code that parses
			// these as integers will reject those rows. "599" appears for both Curacao and
			// Netherlands Antilles.
			return new List<CountryCode>
			{
				new CountryCode("93", "AF", "Afghanistan"),
				new CountryCode("355", "AL", "Albania"),
				new CountryCode("213", "DZ", "Algeria"),
				new CountryCode("1-684", "AS", "American Samoa"),
				new CountryCode("376", "AD", "Andorra"),
				new CountryCode("244", "AO", "Angola"),
				new CountryCode("1-264", "AI", "Anguilla"),
				new CountryCode("672", "AQ", "Antarctica"),
				new CountryCode("1-268", "AG", "Antigua and Barbuda"),
				new CountryCode("54", "AR", "Argentina"),
				new CountryCode("374", "AM", "Armenia"),
				new CountryCode("297", "AW", "Aruba"),
				new CountryCode("61", "AU", "Australia"),
				new CountryCode("43", "AT", "Austria"),
				new CountryCode("994", "AZ", "Azerbaijan"),
				new CountryCode("1-242", "BS", "Bahamas"),
				new CountryCode("973", "BH", "Bahrain"),
				new CountryCode("880", "BD", "Bangladesh"),
				new CountryCode("1-246", "BB", "Barbados"),
				new CountryCode("375", "BY", "Belarus"),
				new CountryCode("32", "BE", "Belgium"),
				new CountryCode("501", "BZ", "Belize"),
				new CountryCode("229", "BJ", "Benin"),
				new CountryCode("1-441", "BM", "Bermuda"),
				new CountryCode("975", "BT", "Bhutan"),
				new CountryCode("591", "BO", "Bolivia"),
				new CountryCode("387", "BA", "Bosnia and Herzegovina"),
				new CountryCode("267", "BW", "Botswana"),
				new CountryCode("55", "BR", "Brazil"),
				new CountryCode("246", "IO", "British Indian Ocean Territory"),
				new CountryCode("1-284", "VG", "British Virgin Islands"),
				new CountryCode("673", "BN", "Brunei"),
				new CountryCode("359", "BG", "Bulgaria"),
				new CountryCode("226", "BF", "Burkina Faso"),
				new CountryCode("257", "BI", "Burundi"),
				new CountryCode("855", "KH", "Cambodia"),
				new CountryCode("237", "CM", "Cameroon"),
				new CountryCode("1", "CA", "Canada"),
				new CountryCode("238", "CV", "Cape Verde"),
				new CountryCode("1-345", "KY", "Cayman Islands"),
				new CountryCode("236", "CF", "Central African Republic"),
				new CountryCode("235", "TD", "Chad"),
				new CountryCode("56", "CL", "Chile"),
				new CountryCode("86", "CN", "China"),
				new CountryCode("61", "CX", "Christmas Island"),
				new CountryCode("61", "CC", "Cocos Islands"),
				new CountryCode("57", "CO", "Colombia"),
				new CountryCode("269", "KM", "Comoros"),
				new CountryCode("682", "CK", "Cook Islands"),
				new CountryCode("506", "CR", "Costa Rica"),
				new CountryCode("385", "HR", "Croatia"),
				new CountryCode("53", "CU", "Cuba"),
				new CountryCode("599", "CW", "Curacao"),
				new CountryCode("357", "CY", "Cyprus"),
				new CountryCode("420", "CZ", "Czech Republic"),
				new CountryCode("243", "CD", "Democratic Republic of the Congo"),
				new CountryCode("45", "DK", "Denmark"),
				new CountryCode("253", "DJ", "Djibouti"),
				new CountryCode("1-767", "DM", "Dominica"),
				new CountryCode("1-809", "DO", "Dominican Republic"),
				new CountryCode("1-829", "DO", "Dominican Republic"),
				new CountryCode("1-849", "DO", "Dominican Republic"),
				new CountryCode("670", "TL", "East Timor"),
				new CountryCode("593", "EC", "Ecuador"),
				new CountryCode("20", "EG", "Egypt"),
				new CountryCode("503", "SV", "El Salvador"),
				new CountryCode("240", "GQ", "Equatorial Guinea"),
				new CountryCode("291", "ER", "Eritrea"),
				new CountryCode("372", "EE", "Estonia"),
				new CountryCode("251", "ET", "Ethiopia"),
				new CountryCode("500", "FK", "Falkland Islands"),
				new CountryCode("298", "FO", "Faroe Islands"),
				new CountryCode("679", "FJ", "Fiji"),
				new CountryCode("358", "FI", "Finland"),
				new CountryCode("33", "FR", "France"),
				new CountryCode("689", "PF", "French Polynesia"),
				new CountryCode("241", "GA", "Gabon"),
				new CountryCode("220", "GM", "Gambia"),
				new CountryCode("995", "GE", "Georgia"),
				new CountryCode("49", "DE", "Germany"),
				new CountryCode("233", "GH", "Ghana"),
				new CountryCode("350", "GI", "Gibraltar"),
				new CountryCode("30", "GR", "Greece"),
				new CountryCode("299", "GL", "Greenland"),
				new CountryCode("1-473", "GD", "Grenada"),
				new CountryCode("1-671", "GU", "Guam"),
				new CountryCode("502", "GT", "Guatemala"),
				new CountryCode("44-1481", "GG", "Guernsey"),
				new CountryCode("224", "GN", "Guinea"),
				new CountryCode("245", "GW", "Guinea-Bissau"),
				new CountryCode("592", "GY", "Guyana"),
				new CountryCode("509", "HT", "Haiti"),
				new CountryCode("504", "HN", "Honduras"),
				new CountryCode("852", "HK", "Hong Kong"),
				new CountryCode("36", "HU", "Hungary"),
				new CountryCode("354", "IS", "Iceland"),
				new CountryCode("91", "IN", "India"),
				new CountryCode("62", "ID", "Indonesia"),
				new CountryCode("98", "IR", "Iran"),
				new CountryCode("964", "IQ", "Iraq"),
				new CountryCode("353", "IE", "Ireland"),
				new CountryCode("44-1624", "IM", "Isle of Man"),
				new CountryCode("972", "IL", "Israel"),
				new CountryCode("39", "IT", "Italy"),
				new CountryCode("225", "CI", "Ivory Coast"),
				new CountryCode("1-876", "JM", "Jamaica"),
				new CountryCode("81", "JP", "Japan"),
				new CountryCode("44-1534", "JE", "Jersey"),
				new CountryCode("962", "JO", "Jordan"),
				new CountryCode("7", "KZ", "Kazakhstan"),
				new CountryCode("254", "KE", "Kenya"),
				new CountryCode("686", "KI", "Kiribati"),
				new CountryCode("383", "XK", "Kosovo"),
				new CountryCode("965", "KW", "Kuwait"),
				new CountryCode("996", "KG", "Kyrgyzstan"),
				new CountryCode("856", "LA", "Laos"),
				new CountryCode("371", "LV", "Latvia"),
				new CountryCode("961", "LB", "Lebanon"),
				new CountryCode("266", "LS", "Lesotho"),
				new CountryCode("231", "LR", "Liberia"),
				new CountryCode("218", "LY", "Libya"),
				new CountryCode("423", "LI", "Liechtenstein"),
				new CountryCode("370", "LT", "Lithuania"),
				new CountryCode("352", "LU", "Luxembourg"),
				new CountryCode("853", "MO", "Macau"),
				new CountryCode("389", "MK", "Macedonia"),
				new CountryCode("261", "MG", "Madagascar"),
				new CountryCode("265", "MW", "Malawi"),
				new CountryCode("60", "MY", "Malaysia"),
				new CountryCode("960", "MV", "Maldives"),
				new CountryCode("223", "ML", "Mali"),
				new CountryCode("356", "MT", "Malta"),
				new CountryCode("692", "MH", "Marshall Islands"),
				new CountryCode("222", "MR", "Mauritania"),
				new CountryCode("230", "MU", "Mauritius"),
				new CountryCode("262", "YT", "Mayotte"),
				new CountryCode("52", "MX", "Mexico"),
				new CountryCode("691", "FM", "Micronesia"),
				new CountryCode("373", "MD", "Moldova"),
				new CountryCode("377", "MC", "Monaco"),
				new CountryCode("976", "MN", "Mongolia"),
				new CountryCode("382", "ME", "Montenegro"),
				new CountryCode("1-664", "MS", "Montserrat"),
				new CountryCode("212", "MA", "Morocco"),
				new CountryCode("258", "MZ", "Mozambique"),
				new CountryCode("95", "MM", "Myanmar"),
				new CountryCode("264", "NA", "Namibia"),
				new CountryCode("674", "NR", "Nauru"),
				new CountryCode("977", "NP", "Nepal"),
				new CountryCode("31", "NL", "Netherlands"),
				new CountryCode("599", "AN", "Netherlands Antilles"),
				new CountryCode("687", "NC", "New Caledonia"),
				new CountryCode("64", "NZ", "New Zealand"),
				new CountryCode("505", "NI", "Nicaragua"),
				new CountryCode("227", "NE", "Niger"),
				new CountryCode("234", "NG", "Nigeria"),
				new CountryCode("683", "NU", "Niue"),
				new CountryCode("850", "KP", "North Korea"),
				new CountryCode("1-670", "MP", "Northern Mariana Islands"),
				new CountryCode("47", "NO", "Norway"),
				new CountryCode("968", "OM", "Oman"),
				new CountryCode("92", "PK", "Pakistan"),
				new CountryCode("680", "PW", "Palau"),
				new CountryCode("970", "PS", "Palestine"),
				new CountryCode("507", "PA", "Panama"),
				new CountryCode("675", "PG", "Papua New Guinea"),
				new CountryCode("595", "PY", "Paraguay"),
				new CountryCode("51", "PE", "Peru"),
				new CountryCode("63", "PH", "Philippines"),
				new CountryCode("64", "PN", "Pitcairn"),
				new CountryCode("48", "PL", "Poland"),
				new CountryCode("351", "PT", "Portugal"),
				new CountryCode("1-787", "PR", "Puerto Rico"),
				new CountryCode("1-939", "PR", "Puerto Rico"),
				new CountryCode("974", "QA", "Qatar"),
				new CountryCode("242", "CG", "Republic of the Congo"),
				new CountryCode("262", "RE", "Reunion"),
				new CountryCode("40", "RO", "Romania"),
				new CountryCode("7", "RU", "Russia"),
				new CountryCode("250", "RW", "Rwanda"),
				new CountryCode("590", "BL", "Saint Barthelemy"),
				new CountryCode("290", "SH", "Saint Helena"),
				new CountryCode("1-869", "KN", "Saint Kitts and Nevis"),
				new CountryCode("1-758", "LC", "Saint Lucia"),
				new CountryCode("590", "MF", "Saint Martin"),
				new CountryCode("508", "PM", "Saint Pierre and Miquelon"),
				new CountryCode("1-784", "VC", "Saint Vincent and the Grenadines"),
				new CountryCode("685", "WS", "Samoa"),
				new CountryCode("378", "SM", "San Marino"),
				new CountryCode("239", "ST", "Sao Tome and Principe"),
				new CountryCode("966", "SA", "Saudi Arabia"),
				new CountryCode("221", "SN", "Senegal"),
				new CountryCode("381", "RS", "Serbia"),
				new CountryCode("248", "SC", "Seychelles"),
				new CountryCode("232", "SL", "Sierra Leone"),
				new CountryCode("65", "SG", "Singapore"),
				new CountryCode("1-721", "SX", "Sint Maarten"),
				new CountryCode("421", "SK", "Slovakia"),
				new CountryCode("386", "SI", "Slovenia"),
				new CountryCode("677", "SB", "Solomon Islands"),
				new CountryCode("252", "SO", "Somalia"),
				new CountryCode("27", "ZA", "South Africa"),
				new CountryCode("82", "KR", "South Korea"),
				new CountryCode("211", "SS", "South Sudan"),
				new CountryCode("34", "ES", "Spain"),
				new CountryCode("94", "LK", "Sri Lanka"),
				new CountryCode("249", "SD", "Sudan"),
				new CountryCode("597", "SR", "Suriname"),
				new CountryCode("47", "SJ", "Svalbard and Jan Mayen"),
				new CountryCode("268", "SZ", "Swaziland"),
				new CountryCode("46", "SE", "Sweden"),
				new CountryCode("41", "CH", "Switzerland"),
				new CountryCode("963", "SY", "Syria"),
				new CountryCode("886", "TW", "Taiwan"),
				new CountryCode("992", "TJ", "Tajikistan"),
				new CountryCode("255", "TZ", "Tanzania"),
				new CountryCode("66", "TH", "Thailand"),
				new CountryCode("228", "TG", "Togo"),
				new CountryCode("690", "TK", "Tokelau"),
				new CountryCode("676", "TO", "Tonga"),
				new CountryCode("1-868", "TT", "Trinidad and Tobago"),
				new CountryCode("216", "TN", "Tunisia"),
				new CountryCode("90", "TR", "Turkey"),
				new CountryCode("993", "TM", "Turkmenistan"),
				new CountryCode("1-649", "TC", "Turks and Caicos Islands"),
				new CountryCode("688", "TV", "Tuvalu"),
				new CountryCode("1-340", "VI", "U.S. Virgin Islands"),
				new CountryCode("256", "UG", "Uganda"),
				new CountryCode("380", "UA", "Ukraine"),
				new CountryCode("971", "AE", "United Arab Emirates"),
				new CountryCode("44", "GB", "United Kingdom"),
				new CountryCode("1", "US", "United States"),
				new CountryCode("598", "UY", "Uruguay"),
				new CountryCode("998", "UZ", "Uzbekistan"),
				new CountryCode("678", "VU", "Vanuatu"),
				new CountryCode("379", "VA", "Vatican"),
				new CountryCode("58", "VE", "Venezuela"),
				new CountryCode("84", "VN", "Vietnam"),
				new CountryCode("681", "WF", "Wallis and Futuna"),
				new CountryCode("212", "EH", "Western Sahara"),
				new CountryCode("967", "YE", "Yemen"),
				new CountryCode("260", "ZM", "Zambia"),
				new CountryCode("263", "ZW", "Zimbabwe")
			}.OrderBy(m => m.GetHashCode()).ToList();
		}
	}
}
