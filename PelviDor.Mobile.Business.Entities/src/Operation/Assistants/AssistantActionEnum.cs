namespace PelviDor.Mobile.Business.Entities.Operation.Assistants
{
    /// <summary>
    /// Both is 3, which equals Delivery | Picking, 1 | 2.
    /// </summary>
    public enum AssistantActionEnum
    {
        None = 0,
        Delivery = 1,
        Picking = 2,
        Both = 3,

        // Names the other parts use for this enum: a name set to another member stands for
        // that member (the callers set and read it under both names); the rest follow on.
        DELIVER_PICK = 4,
        DELIVER = 5,
        PICK = 6,
    }
}
