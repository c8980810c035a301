using JalvaNex.Libraries.Utilities.Attributes;

namespace PelviDor.Mobile.Business.Entities.Operation
{
    /// <summary>
    /// Each StringValue is a resource key for a sort option. Unknown is -1 and has an empty key.
    /// </summary>
    public enum ServicesOrderEnum
    {
        [StringValue("")]
        Unknown = -1,
        [StringValue("Label_Dialog_Item_OrderByDate")]
        ByDate = 1,
        [StringValue("Label_Dialog_Item_OrderByAddress")]
        ByAddress = 2,
        [StringValue("Label_Dialog_Item_ByCustomerName")]
        ByCustomer = 3,
        [StringValue("Label_Dialog_Item_PlannedRoute")]
        PlannedRoute = 4,
        [StringValue("Label_Dialog_Item_OrderManual")]
        Manual = 5,

        // Names the other parts use for this enum: a name set to another member stands for
        // that member (the callers set and read it under both names); the rest follow on.
        ProgrammedStartTime = 6,
        [StringValue("Label_Dialog_Item_PlannedRoute")]
        ByPlannedRoute = PlannedRoute,
        [StringValue("Label_Dialog_Item_OrderManual")]
        Reverse = Manual,
        Route = 9,
        None = 10,
        Planning = 11,
        NONE = None,
        PACKAGENUMBER = 13,
        Unread = 14,
        [StringValue("Label_Dialog_Item_OrderManual")]
        MANUAL = Manual,
    }
}
