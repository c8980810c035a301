/*
 * Contract with one method that reports whether the daily limit is exceeded.
 */
namespace Plugin.NormalizerGeocoder.Core.Services
{
    public interface ILimitService
    {
        bool DailyLimitExceeded();
    }
}
