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
        Parameter
    }
}
