using System.Collections;
using System.ComponentModel;

namespace JalvaNex.Libraries.Core.Models
{
    /// <summary>
    /// A titled group of child items, as grouped lists show them.
    /// </summary>
    public interface IGroupItem : INotifyPropertyChanged
    {
        /// <summary>
        /// Identifier of the group.
        /// </summary>
        string Id { get; }

        /// <summary>
        /// Title of the group.
        /// </summary>
        string Title { get; }

        /// <summary>
        /// Items of the group.
        /// </summary>
        IEnumerable Children { get; }
    }
}
