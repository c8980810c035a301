/*
 * String helpers for null-safe values, reading single bits from binary or hex text, and packing a
 * dotted version number into one integer.
 */
using JalvaNex.Libraries.Utilities.Extensions;
using System;

namespace PelviDor.Mobile.Libraries.Utilities
{
	public static class StringExtensions
	{
		public static string GetValueIfNull(this string text)
		{
			if (!text.IsNullOrEmpty())
			{
				return text;
			}

			return string.Empty;
		}

		public static bool CheckBinaryValue(this string binaryString, int index)
		{
			// Index 0 is the rightmost character, so "0110" with index 1 reads the '1' at position
			// 2; an index past the start of the string gives false.
			var charIndex = index + 1;
			if (binaryString.Length >= charIndex && binaryString[binaryString.Length - charIndex] == '1')
			{
				return true;
			}

			return false;
		}

		public static bool BinaryValue(this string hexString, int index)
		{
			var binaryString = hexString.GetBinaryFromHex();
			return binaryString.CheckBinaryValue(index);
		}

		public static string TrimOrEmpty(this string text)
		{
			if (!text.IsNullOrEmpty())
			{
				return text.Trim();
			}

			return string.Empty;
		}

		public static int GetVersionAsInt(this string versionNumber)
		{
			var numbers = versionNumber.Split('.');
			var result = 0;

			result += (Convert.ToInt32(numbers[0]) * (int)Math.Pow(10, 8));
			if (numbers.Length > 1) result += (Convert.ToInt32(numbers[1]) * (int)Math.Pow(10, 6));
			if (numbers.Length > 2) result += (Convert.ToInt32(numbers[2]) * (int)Math.Pow(10, 3));
			if (numbers.Length > 3) result += (Convert.ToInt32(numbers[3]));

			return result;
		}		
	}
}
