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

        // Names the other parts use for this enum: a name set to another member stands for
        // that member (the callers set and read it under both names); the rest follow on.
        None = BeginingByAssignationOrder,
        StampingHourAdv = BeginingByAssignationOrder,
        [StringValue("Label_Item_AssignedServicesOrder_Begining_Configuration")]
        AscendingOrder = BeginingByAssignationOrder,
        [StringValue("Label_Item_AssignedServicesOrder_BeginingInverted_Configuration")]
        InverseOrder = BeginingByInvertedAssignationOrder,
        [StringValue("Label_Item_AssignedServicesOrder_End_Configuration")]
        ServicesWithoutOrderFirst = EndByAssignationOrder,
        [StringValue("Label_Item_AssignedServicesOrder_EndInverted_Configuration")]
        ServicesWithOrderInverseOrderFirst = EndByInvertedAssignationOrder,
    }
}
