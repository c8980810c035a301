using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Input;

namespace JalvaNex.Libraries.Core.Services.ApplicationContext.Model.Interfaces
{
    /// <summary>
    /// An option of a contextual menu: what it shows, whether it is offered, and the command that
    /// runs it (with the option's <see cref="Id"/> as parameter).
    /// </summary>
    public interface IOption : INotifyPropertyChanged
    {
        /// <summary>
        /// Identifier of the option.
        /// </summary>
        string Id { get; }

        /// <summary>
        /// Text shown for the option.
        /// </summary>
        string Text { get; set; }

        /// <summary>
        /// Identifier of the image shown for the option.
        /// </summary>
        string ImageId { get; set; }

        /// <summary>
        /// Whether the option is offered now.
        /// </summary>
        bool IsActive { get; set; }

        /// <summary>
        /// Whether the option can be chosen.
        /// </summary>
        bool IsEnabled { get; set; }

        /// <summary>
        /// Whether the option is shown at hand (not in the overflow) when there is room.
        /// </summary>
        bool VisibleIfPossible { get; set; }

        /// <summary>
        /// Whether the option must not be replaced when the menu is built again.
        /// </summary>
        bool IsImutable { get; set; }

        /// <summary>
        /// Command that runs the option.
        /// </summary>
        ICommand ProcessCommand { get; }

        /// <summary>
        /// Tags of the application contexts in which the option is shown.
        /// </summary>
        ReadOnlyCollection<string> VisibilityTags { get; }

        /// <summary>
        /// Tags of the application contexts in which the option can be chosen.
        /// </summary>
        ReadOnlyCollection<string> AvailabilityTags { get; }
    }
}
