namespace Plugin.NormalizerGeocoder.Abstractions.Google
{
    /// <summary>
    /// Restricts the geocoding results to one value of a component, for example country ES.
    /// </summary>
    public class GoogleComponentFilter
    {
        public GoogleComponentFilter(string component, string value)
        {
            ComponentFilter = $"{component}:{value}";
        }

        public string ComponentFilter { get; }
    }
}
