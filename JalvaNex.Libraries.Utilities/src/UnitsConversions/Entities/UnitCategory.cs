/*
 * Kinds of quantity a unit can measure, plus a Custom category.
 */
namespace JalvaNex.Libraries.Utilities.UnitsConversions.Entities
{
    public enum UnitCategory
    {
        Custom,
        Length,
        Weight,
        Capacity,
        Area,
        Volume
    }
}
