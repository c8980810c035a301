namespace PelviDor.Mobile.Libraries.Interfaces.Common.CollectionChanges
{
    /// <summary>
    /// The kind of change made to one list item.
    /// </summary>
    public enum ListItemOperationEnum
    {
        Insert,
        Update,
        Delete,

        // Names the other parts use for this enum: a name set to another member stands for
        // that member (the callers set and read it under both names); the rest follow on.
        Add = Insert,
        Added = Insert,
        Modify = Update,
        Updated = Update,
        Remove = Delete,
        REMOVE = Delete,
        Removed = Delete,
        Deleted = Delete,
    }
}
