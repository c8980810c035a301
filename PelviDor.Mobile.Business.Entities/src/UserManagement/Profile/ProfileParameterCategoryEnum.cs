using JalvaNex.Libraries.Utilities.Attributes;

namespace PelviDor.Mobile.Business.Entities.UserManagement.Profile
{
    /// <summary>
    /// Numbered 1–8, so 0 (the default) is not a category. Each StringValue is a key whose naming
    /// follows MainCategory_X_Title, and renaming a key breaks its lookup.
    /// </summary>
    public enum ProfileParameterCategoryEnum
    {
        [StringValue("MainCategory_Services_Title")]
        Services = 1,

        [StringValue("MainCategory_Pickings_Title")]
        Pickings = 2,

        /// <summary>
        /// Transit is 3 and sits between Pickings and Deliveries. The numbers, not the declaration
        /// order, define it.
        /// </summary>
        [StringValue("MainCategory_Transit_Title")]
        Transit = 3,

        [StringValue("MainCategory_Deliveries_Title")]
        Deliveries = 4,

        [StringValue("MainCategory_Tasks_Title")]
        Tasks = 5,

        [StringValue("MainCategory_Messages_Title")]
        Messages = 6,

        [StringValue("MainCategory_Utilities_Title")]
        Utilities = 7,

        [StringValue("MainCategory_About_Title")]
        About = 8,

        // Names the other parts use for this enum: a name set to another member stands for
        // that member (the callers set and read it under both names); the rest follow on.
        Delivery = 9,
        PickUp = 10,
        General = 11,
        Navigation = 12,
        Distribution = 13,
        Maps = 14,
        IVR = 15,
        Inbox = 16,
        GuessKeyboard = 17,
        Telemetrics = 18,
        [StringValue("MainCategory_Base_Title")]
        Base = 19,
        [StringValue("MainCategory_Statistics_Title")]
        Statistics = 20,
        [StringValue("MainCategory_DestinationFranchise_Title")]
        DestinationFranchise = 21,
        [StringValue("MainCategory_InternalMessages_Title")]
        InternalMessages = 22,
        [StringValue("MainCategory_Operations_Title")]
        Operations = 23,
    }
}
