namespace Plugin.NormalizerGeocoder.Core.Entities
{
    /// <summary>
    /// The google locationType, indicates whether the address has been mapped to a street address
    /// or geographical location.
    /// </summary>
    public enum GoogleLocationType
    {
        /// <summary>
        /// Unknown because location type was not specified
        /// </summary>
        Unknown = 0,
        /// <summary>
        /// Rooftop mapping to street address
        /// </summary>
        Rooftop = 1,
        /// <summary>
        /// Range interpolated mapping to street address
        /// </summary>
        RangeInterpolated = 2,
        /// <summary>
        /// Geometric center mapping to street address
        /// </summary>
        GeometricCenter = 3,
        /// <summary>
        /// Approximate mapping to geographical location
        /// </summary>
        Approximate = 4,
    }
}
