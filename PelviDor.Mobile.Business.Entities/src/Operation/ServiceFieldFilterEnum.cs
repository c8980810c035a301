using JalvaNex.Libraries.Utilities.Attributes;

namespace PelviDor.Mobile.Business.Entities.Operation
{
    /// <summary>
    /// Each StringValue is a resource key for a search field label. Values run from 0 to 4.
    /// </summary>
    public enum ServiceFieldFilterEnum
    {
        [StringValue("Label_Item_Name_Search")]
        CustomerName = 0,
        [StringValue("Label_Item_City_Search")]
        PostalCodeAndCity = 1,
        [StringValue("Label_Item_Notes_Search")]
        Notes = 2,
        [StringValue("Label_Item_Phone")]
        Phone = 3,
        [StringValue("Label_Item_SendDate")]
        SendDate = 4,

        // Names the other parts use for this enum: a name set to another member stands for
        // that member (the callers set and read it under both names); the rest follow on.
        OpeningTime = 5,
    }
}
