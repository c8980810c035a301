namespace JalvaNex.Libraries.Utilities.UnitsConversions.Entities
{
    /// <summary>
    /// A foreign spelling of a standard unit, optionally scoped to a category.
    /// </summary>
    public class StandardUnitsEquivalency
    {
        public UnitCategory? Category { get; set; }
        public string ForeignUnit { get; set; }
        public BaseUnit StandardUnit { get; set; }
    }
}
