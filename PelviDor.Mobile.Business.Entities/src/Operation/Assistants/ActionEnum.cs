namespace PelviDor.Mobile.Business.Entities.Operation.Assistants
{
    // To iterate over it
    public enum ActionEnum
    {
        /// <summary>
        /// Holds only the two single actions, with no None or Both, so it can be iterated.
        /// </summary>
        Delivery = 1,
        Picking = 2,

        // Names the other parts use for this enum: a name set to another member stands for
        // that member (the callers set and read it under both names); the rest follow on.
        PICK = 3,
        DELIVER = 4,
    }
}
