/*
 * Status codes used to label a NormalizedAddress, for example DAILY_LIMIT.
 */
namespace Plugin.NormalizerGeocoder.Core.Entities
{
    public enum AddressStatusType
    {
        OK,
        TO_CHECK,
        ZERO_RESULTS,
        EXCEPTION,
        DAILY_LIMIT,
        AVG_LIMIT,
        USAGE_LIMIT,
        EMPTY_INPUT,
        PENDING,
        EXCEPTION_BEFORE_PROCESSED,
        OTHER
    }
}
