/*
 * Location provider kinds, plus queries for whether each one exists on the device or is enabled.
 */
namespace PelviDor.Mobile.Plugins.GpsExtended
{
    public enum GpsProvidersEnum
    {
        Gps,
        Network,
        Passive,
    }

    public interface IGpsProviderStatus
    {
        bool IsProviderAvailable(GpsProvidersEnum provider);

        bool IsProviderEnabled(GpsProvidersEnum provider);
    }
}
