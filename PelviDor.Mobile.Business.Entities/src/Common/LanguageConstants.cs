/*
 * Defines the language codes as string constants that callers can compare against.
 */
namespace PelviDor.Mobile.Business.Entities.Common
{
    public sealed class LanguageConstants
    {
        public const string Portuguese = "PT";
        public const string Spanish = "ES";
        public const string Catalan = "EN";
    }
}
