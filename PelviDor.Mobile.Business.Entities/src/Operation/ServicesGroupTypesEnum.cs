using JalvaNex.Libraries.Utilities.Attributes;

namespace PelviDor.Mobile.Business.Entities.Operation
{
    /// <summary>
    /// Each StringValue is a resource key for a group title. Unknown is -1 and has an empty key, so
    /// it shows no title.
    /// </summary>
    public enum ServicesGroupTypesEnum
    {
        [StringValue("")]
        Unknown = -1,
        [StringValue("Label_Page_Title_Main_Deliveries")]
        Deliveries = 1,
        [StringValue("Label_Page_Title_Main_Pickings")]
        Pickings = 2,
        [StringValue("Label_PlanRoutesSelectServices_DeliveriesWiIncidence")]
        DeliveriesWiIncidence = 3,
        [StringValue("Label_PlanRoutesSelectServices_PickingsIncidence")]
        PickingsWiIncidence = 4,
        [StringValue("Label_Item_AddNewDeliveries")]
        AddNewDeliveriesToCurrentRoute = 5,
        [StringValue("Label_Item_AddNewPickings")]
        AddNewPickingsToCurrentRoute = 6,

        // Names the other parts use for this enum: a name set to another member stands for
        // that member (the callers set and read it under both names); the rest follow on.
        None = 7,
        Delivery = Deliveries,
        DeliveryWidthIssue = DeliveriesWiIncidence,
        PickingWithIssue = PickingsWiIncidence,
        NewDeliveriesAfterRouteCreated = AddNewDeliveriesToCurrentRoute,
        NewPickingsAfterRouteCreated = AddNewPickingsToCurrentRoute,
        [StringValue("Label_Page_Title_Main_Pickings")]
        Picking = Pickings,
    }
}
