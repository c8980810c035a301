/*
 * Four-value enumeration whose members take the implicit values 0 to 3.
 */
namespace Plugin.NormalizerGeocoder.Core.Entities
{
    public enum TypeSpecialCharactersDictionary
    {
        All,
        FirstOnly,
        FirstAll,
        Gibraltar
    }
}
