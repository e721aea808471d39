using System;

namespace WhiteLabel.Shared.Models
{
	/// <summary>
	/// A dialling code for one region. Equality, hash and order depend on Code and RegionCode
	/// alone, and the order follows the hash, so CountryCodeUtil can binary-search its list.
	/// </summary>
	public class CountryCode : IComparable<CountryCode>
	{
		public string Code { get; }
		public string RegionCode { get; }
		public string Name { get; }

		/// <summary>
		/// What the picker shows and sorts by, e.g. "United States (+1)".
		/// </summary>
		public string Title => $"{Name} (+{Code})";

		/// <summary>
		/// The shared country code before any hyphenated local prefix: "1-684" gives "1".
		/// </summary>
		public string CleanedCode => Code.Split('-')[0];

		public CountryCode(string code, string regionCode, string name)
		{
			Code = code;
			RegionCode = regionCode;
			Name = name;
		}

		public int CompareTo(CountryCode other)
		{
			var result = GetHashCode().CompareTo(other.GetHashCode());
			if (result != 0)
				return result;

			result = string.CompareOrdinal(Code, other.Code);
			return result != 0 ? result : string.CompareOrdinal(RegionCode, other.RegionCode);
		}

		public override bool Equals(object obj)
		{
			return obj is CountryCode other && Code == other.Code && RegionCode == other.RegionCode;
		}

		public override int GetHashCode()
		{
			return ((Code?.GetHashCode() ?? 0) * 397) ^ (RegionCode?.GetHashCode() ?? 0);
		}

		public override string ToString() => Title;
	}
}
