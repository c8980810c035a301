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
        Manual = 5
    }
}
