
/*
 * Pairs a language ID string with its display name.
 */
namespace PelviDor.Mobile.Business.Entities.Common
{
    public class LanguageInfo
    {
        public string ID { get; set; }
        public string Name { get; set; }
    }
}
