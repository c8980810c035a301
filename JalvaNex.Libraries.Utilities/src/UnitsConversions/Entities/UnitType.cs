/*
 * Marks a unit as Standard, Custom or CustomVolatile.
 */
namespace JalvaNex.Libraries.Utilities.UnitsConversions.Entities
{
    public enum UnitType
    {
        Standard,
        Custom,
        CustomVolatile
    }
}
