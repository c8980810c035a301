using System.Linq;
using System.Text;

namespace Plugin.NormalizerGeocoder.Core.Services
{
    /// <summary>
    /// Cleans the fields of an address before it is geocoded.
    /// </summary>
    internal class PreProcessorAddressService
    {
        #region FixAddress
        /// <summary>
        /// Punctuation becomes a separator and the words are joined with '+', the form that
        /// PostProcessorAddressService splits to match the results, e.g. "C/ Mayor, 5" gives "C+Mayor+5".
        /// </summary>
        internal static string FixAddress(string address, string country)
        {
            if (string.IsNullOrWhiteSpace(address))
            {
                return string.Empty;
            }

            var cleaned = new StringBuilder(address.Length);
            foreach (var character in address)
            {
                cleaned.Append(char.IsLetterOrDigit(character) ? character : ' ');
            }

            return string.Join("+", cleaned.ToString().Split(new[] { ' ' }, System.StringSplitOptions.RemoveEmptyEntries));
        }
        #endregion

        #region FixCountry
        /// <summary>
        /// The country is compared case-sensitively with the result's upper-case country code.
        /// </summary>
        internal static string FixCountry(string country)
        {
            return country?.Trim().ToUpperInvariant();
        }
        #endregion

        #region FixLocality
        internal static string FixLocality(string locality)
        {
            if (locality == null)
            {
                return null;
            }

            return string.Join(" ", locality.Split(new[] { ' ', '\t' }, System.StringSplitOptions.RemoveEmptyEntries));
        }
        #endregion

        #region FixPostalCode
        /// <summary>
        /// Spaces are dropped; a Spanish postal code typed without its leading zero gets it back.
        /// </summary>
        internal static string FixPostalCode(string country, string postalCode)
        {
            if (postalCode == null)
            {
                return null;
            }

            var fixedPostalCode = new string(postalCode.Where(c => !char.IsWhiteSpace(c)).ToArray());
            if (FixCountry(country) == "ES" && fixedPostalCode.Length > 0 && fixedPostalCode.Length < 5 && fixedPostalCode.All(char.IsDigit))
            {
                fixedPostalCode = fixedPostalCode.PadLeft(5, '0');
            }

            return fixedPostalCode;
        }
        #endregion
    }
}
