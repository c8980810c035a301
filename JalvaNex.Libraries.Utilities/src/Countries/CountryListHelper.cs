/*
 * Looks up localized country names from JSON files embedded in the assembly, one file per
 * two-letter language. Every public lookup goes through GetCountriesNames(culture). That method
 * loads the file the first time a culture name is asked for and keeps the result in a static
 * dictionary, guarded by a lock on that dictionary. The other overloads either fill in the current
 * culture or filter the cached list by code.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;

namespace JalvaNex.Libraries.Utilities.Countries
{
    public static class CountryListHelper
    {
        /// <summary>
        /// Returns country names for the given country codes
        /// </summary>
        /// <param name="culture">Culture</param>
        /// <param name="countryCodes">Country codes</param>
        /// <returns>Country names</returns>
        public static IEnumerable<CountryName> GetCountriesNames(string culture, params string[] countryCodes)
        {
            IEnumerable<CountryName> allCountriesName = GetCountriesNames(culture);

            // Join keeps the order of the full list, matches codes ignoring case and drops unknown
            // codes. It yields a country once for each matching code, so passing "fr" and "FR"
            // returns it twice.
            IEnumerable<CountryName> countriesName = allCountriesName
                .Join(countryCodes, j1 => j1.Code.ToUpper(), j2 => j2.ToUpper(), (j1, j2) => j1);

            return countriesName;
        }

        public static string GetCountryName(string countryCode)
        {
            string culture = CultureInfo.CurrentCulture.Name;
            return GetCountryName(countryCode, culture);
        }

        public static string GetCountryName(string countryCode, string culture)
        {
            IEnumerable<CountryName> l = GetCountriesNames(culture);
            CountryName countryName = l.FirstOrDefault(w => w.Code.Equals(countryCode, StringComparison.OrdinalIgnoreCase));
            // Unknown codes give an empty string rather than null.
            if (countryName == null) return "";
            return countryName.Name;
        }

        public static IEnumerable<CountryName> GetCountriesNames()
        {
            string culture = CultureInfo.CurrentCulture.Name;

            return GetCountriesNames(culture); 
        }

        public static IEnumerable<CountryName> GetCountriesNames(string culture)
        {
            lock (CachedCountriesList)
            {
                if (!CachedCountriesList.ContainsKey(culture))
                {
                    // The cache key is the full culture name, but the file is chosen by its first
                    // two letters. So "fr-CH" and "fr-FR" each cache their own copy of
                    // "CountriesList-fr.json". The culture name needs at least two characters.
                    string shortCulture = culture.ToLower().Substring(0, 2);
                    string countriesListJson = GetCountriesListJson(CountriesConstants.ResourceName + "-" + shortCulture + ".json");
                    Dictionary<string, string> dico = JsonConvert.DeserializeObject<Dictionary<string,string>>(countriesListJson);

                    // When deserialization gives null or no entries, nothing is cached, so the
                    // load is tried again on the next call. The stored value is a deferred Select,
                    // so each enumeration builds new CountryName objects.
                    if (dico != null && dico.Any())
                        CachedCountriesList.Add(culture, dico.Select(e => new CountryName { Code = e.Key, Name = e.Value }));
                }

                // The static cache is a plain Dictionary, accessed only while holding a lock on it.
                return CachedCountriesList.ContainsKey(culture) ? CachedCountriesList[culture] : Enumerable.Empty<CountryName>();
            }
        }

        private static string GetCountriesListJson(string filename)
        {
            var _assembly = typeof(CountryListHelper).GetTypeInfo().Assembly;
            string _resourceName = $"JalvaNex.Libraries.Utilities.Countries.CountriesLists.{filename}";

            using (Stream stream = _assembly.GetManifestResourceStream(_resourceName))
            {
                if (stream != null)
                {
                    var reader = new StreamReader(stream);
                    return reader.ReadToEnd();
                }
            }

            return "";
        }

        static readonly Dictionary<string, IEnumerable<CountryName>> CachedCountriesList = new Dictionary<string, IEnumerable<CountryName>>();
    }

    public class CountryName
    {
        public string Code { get; set; }

        public string Name { get; set; }
    }
}
