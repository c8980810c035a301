using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using JalvaNex.Libraries.Core.Services.ApplicationContext.Model;

namespace PelviDor.Mobile.Presentation.Logic.Common
{
    /// <summary>
    /// An option of the screens' contextual menus with the settings they use: checkable, tags of
    /// the contexts where it is shown, a "more" entry after it, shown apart, and whether it stays
    /// visible while the menu is hidden.
    /// </summary>
    public class OptionExtended : Option
    {
        #region Fields

        private bool _setVisibleOnMenuHidden;

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="OptionExtended"/> class.
        /// </summary>
        /// <param name="option">Definition of the option (identifier and image).</param>
        /// <param name="text">Text shown for the option.</param>
        /// <param name="processCommand">Command that runs the option.</param>
        /// <param name="visibleIfPossible">Whether it is shown at hand when there is room.</param>
        /// <param name="checkable">Whether the option is shown as a check.</param>
        /// <param name="visibilityTags">Tags of the application contexts where it is shown.</param>
        /// <param name="showMoreAfter">Whether a "more" entry follows the option.</param>
        /// <param name="isSeparatedType">Whether the option is shown apart from the others.</param>
        /// <param name="setVisibleOnMenuHidden">Whether it stays visible while the menu is hidden.</param>
        public OptionExtended(OptionBase option, string text, ICommand processCommand,
                              bool visibleIfPossible = false, bool checkable = false, string[] visibilityTags = null,
                              bool showMoreAfter = false, bool isSeparatedType = false, bool setVisibleOnMenuHidden = false)
            : base(option, text, processCommand, visibleIfPossible)
        {
            Checkable = checkable;
            ShowMoreAfter = showMoreAfter;
            IsSeparatedType = isSeparatedType;
            _setVisibleOnMenuHidden = setVisibleOnMenuHidden;
            if (visibilityTags != null)
            {
                VisibilityTags = new ReadOnlyCollection<string>(visibilityTags.ToList());
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Whether the option is shown as a check.
        /// </summary>
        public bool Checkable { get; }

        /// <summary>
        /// Whether a "more" entry follows the option.
        /// </summary>
        public bool ShowMoreAfter { get; }

        /// <summary>
        /// Whether the option is shown apart from the others.
        /// </summary>
        public bool IsSeparatedType { get; }

        /// <summary>
        /// Whether the option stays visible while the menu is hidden.
        /// </summary>
        public bool SetVisibleOnMenuHidden
        {
            get => _setVisibleOnMenuHidden;
            set
            {
                if (_setVisibleOnMenuHidden != value)
                {
                    _setVisibleOnMenuHidden = value;
                    RaisePropertyChanged(() => SetVisibleOnMenuHidden);
                }
            }
        }

        #endregion
    }
}
