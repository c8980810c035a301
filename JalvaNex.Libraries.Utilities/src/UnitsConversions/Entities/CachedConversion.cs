namespace JalvaNex.Libraries.Utilities.UnitsConversions.Entities
{
    /// <summary>
    /// A conversion found for a unit type; a null Conversion records a miss.
    /// </summary>
    public class CachedConversion : UnitsConversion
    {
        public UnitType Type { get; set; }
    }
}
