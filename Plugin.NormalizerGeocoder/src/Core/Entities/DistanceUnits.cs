/*
 * Two distance units whose members take the implicit values 0 and 1.
 */
namespace Plugin.NormalizerGeocoder.Core.Entities
{
    public enum DistanceUnits
    {
        Miles,
        Kilometers
    }
}
