namespace JalvaNex.Libraries.Utilities.Extensions
{
    public static class DecimalExtensions
    {
        /// <summary>
        /// Same number with no trailing zeros in its scale, e.g. 2.5000m gives 2.5m.
        /// </summary>
        public static decimal RemoveTraillingZeros(this decimal value)
        {
            return value / 1.000000000000000000000000000000000m;
        }
    }
}
