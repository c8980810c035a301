namespace PelviDor.Mobile.Libraries.Interfaces.Common.CollectionChanges
{
    /// <summary>
    /// The kind of change made to one list item.
    /// </summary>
    public enum ListItemOperationEnum
    {
        Insert,
        Update,
        Delete
    }
}
