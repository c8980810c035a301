namespace JalvaNex.Libraries.Utilities.UnitsConversions.Entities
{
    /// <summary>
    /// A unit of measure: its symbol, its name and what it measures.
    /// </summary>
    public class BaseUnit
    {
        public UnitCategory Category { get; set; }
        public string Unit { get; set; }
        public string Name { get; set; }
    }
}
