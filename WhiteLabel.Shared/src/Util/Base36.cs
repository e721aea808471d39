/*
 * Converts a non-negative long to uppercase base-36 text, most significant digit first; zero
 * yields "0".
 */
using System;

namespace WhiteLabel.Shared.Util
{
	public static class Base36
	{
		private const string Digits = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ";

		public static string Encode(long val)
		{
			var result = String.Empty;
			do
			{
				result = Digits[(int)(val % 36)] + result;
				val /= 36;
			}
			while (val > 0);

			return result;
		}
	}
}
