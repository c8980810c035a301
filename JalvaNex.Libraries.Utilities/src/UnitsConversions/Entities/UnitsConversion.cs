namespace JalvaNex.Libraries.Utilities.UnitsConversions.Entities
{
    /// <summary>
    /// Converts one UnitA into Conversion UnitB within a category.
    /// </summary>
    public class UnitsConversion
    {
        public UnitCategory Category { get; set; }
        public string UnitA { get; set; }
        public string UnitB { get; set; }
        public Conversion Conversion { get; set; }
    }
}
