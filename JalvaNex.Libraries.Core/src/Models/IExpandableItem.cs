namespace JalvaNex.Libraries.Core.Models
{
    /// <summary>
    /// An item that can be shown expanded or collapsed.
    /// </summary>
    public interface IExpandableItem
    {
        /// <summary>
        /// Whether the item is expanded.
        /// </summary>
        bool IsExpanded { get; set; }

        /// <summary>
        /// Whether the item is shown expanded at first.
        /// </summary>
        bool IsInitiallyExpanded { get; }
    }
}
