namespace PelviDor.Mobile.Libraries.Interfaces.Common.CollectionChanges
{
    /// <summary>
    /// The kind of entity a list change applies to.
    /// </summary>
    public enum ListItemChangeTypeEnum
    {
        Picking,
        Delivery,
        Message,
        Task,
        Parameter,

        // Names the other parts use for this enum: a name set to another member stands for
        // that member (the callers set and read it under both names); the rest follow on.
        Credential,
        Incidence,
        Service,
    }
}
