/*
 * Fixed two-letter language codes and the resource name prefix that CountryListHelper combines
 * into embedded country-list file names.
 */
namespace JalvaNex.Libraries.Utilities.Countries
{
    public static class CountriesConstants
    {
        public static string German => "de";

        public static string English => "en";

        public static string French => "fr";

        public static string Portuguese => "pt";

        public static string Spanish => "es";

        public static string ResourceName => "CountriesList";
    }
}
