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

        // Names the other parts use for this enum: a name that only differs in spelling
        // from a member above stands for that member; the rest follow on.
        Credential,
        Incidence,
        Service,
    }
}
