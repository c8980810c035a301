using JalvaNex.Libraries.Utilities.Attributes;

namespace PelviDor.Mobile.Business.Entities.Operation
{
    /// <summary>
    /// Each StringValue is a resource key for the label shown to the user, not display text itself.
    /// Numbering starts at 1, so 0 is not a valid order.
    /// </summary>
    public enum AssignedServicesOrderEnum
    {
        [StringValue("Label_Item_AssignedServicesOrder_Begining_Configuration")]
        BeginingByAssignationOrder = 1,
        [StringValue("Label_Item_AssignedServicesOrder_BeginingInverted_Configuration")]
        BeginingByInvertedAssignationOrder = 2,
        [StringValue("Label_Item_AssignedServicesOrder_End_Configuration")]
        EndByAssignationOrder = 3,
        [StringValue("Label_Item_AssignedServicesOrder_EndInverted_Configuration")]
        EndByInvertedAssignationOrder = 4,

        // Names the other parts use for this enum: a name that only differs in spelling
        // from a member above stands for that member; the rest follow on.
        None = 5,
        StampingHourAdv = 6,
        AscendingOrder = 7,
        InverseOrder = 8,
        ServicesWithoutOrderFirst = 9,
        ServicesWithOrderInverseOrderFirst = 10,
    }
}
