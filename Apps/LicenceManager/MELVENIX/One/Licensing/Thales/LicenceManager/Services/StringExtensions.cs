/*
 * Extension methods that check strings: IsValidBase64 runs cheap pattern and padding checks before
 * a real decode, and IsStandaloneLicenseKey looks for a fixed prefix plus a marker.
 */
using System;
using System.Text.RegularExpressions;
namespace MELVENIX.One.Licensing.Thales.LicenceManager.Services
{
	public static class StringExtensions
	{
		public static bool IsValidBase64(this string input)
		{
			if (string.IsNullOrWhiteSpace(input))
			{
				return false;
			}
			if (!Regex.IsMatch(input, "^[a-zA-Z0-9+/]*={0,2}$"))
			{
				return false;
			}

			int padding = input.EndsWith("==") ? 2 : (input.EndsWith("=") ? 1 : 0);
			if (padding > 0 && input.IndexOf('=') != input.Length - padding)
			{
				return false;
			}
			try
			{
				// The decode catches what the pattern allows, e.g. "abc" matches but its length 3
				// is not a multiple of 4, so it throws and the method returns false.
				Convert.FromBase64String(input);
				return true;
			}
			catch
			{
				return false;
			}
		}

		public static bool IsStandaloneLicenseKey(this string input)
		{
			if (string.IsNullOrWhiteSpace(input))
			{
				return false;
			}

			return input.StartsWith("*N") && input.Contains("aggregate##AID=");
		}
	}
}
