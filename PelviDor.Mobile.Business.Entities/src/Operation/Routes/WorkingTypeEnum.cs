/*
 * Shift type of a route: Day is 0 and Night follows as 1.
 */
namespace PelviDor.Mobile.Business.Entities.Operation.Routes
{
    public enum WorkingTypeEnum
    {
        Day = 0,
        Night
    }
}
