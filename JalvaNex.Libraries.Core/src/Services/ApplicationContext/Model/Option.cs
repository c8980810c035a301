using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;
using JalvaNex.Libraries.Core.Services.ApplicationContext.Model.Interfaces;

namespace JalvaNex.Libraries.Core.Services.ApplicationContext.Model
{
    /// <summary>
    /// An option of a contextual menu, active and enabled when created.
    /// </summary>
    public class Option : Models.Model, IOption
    {
        #region Fields

        private string _text;
        private string _imageId;
        private bool _isActive = true;
        private bool _isEnabled = true;
        private bool _visibleIfPossible;

        #endregion

        #region Constructors

        /// <summary>
        /// An option made from its definition.
        /// </summary>
        /// <param name="option">Definition of the option (identifier and image).</param>
        /// <param name="text">Text shown for the option.</param>
        /// <param name="processCommand">Command that runs the option.</param>
        /// <param name="visibleIfPossible">Whether it is shown at hand when there is room.</param>
        /// <param name="requiredDelivery">Whether the option needs a delivery to be run.</param>
        public Option(OptionBase option, string text, ICommand processCommand, bool visibleIfPossible = false, bool requiredDelivery = false)
            : this(text, processCommand, option?.Id, option?.ImageId, visibleIfPossible, requiredDelivery)
        {
        }

        /// <summary>
        /// An option made from its parts.
        /// </summary>
        /// <param name="text">Text shown for the option.</param>
        /// <param name="processCommand">Command that runs the option.</param>
        /// <param name="id">Identifier of the option.</param>
        /// <param name="imageId">Identifier of the option's image.</param>
        /// <param name="visibleIfPossible">Whether it is shown at hand when there is room.</param>
        /// <param name="requiredDelivery">Whether the option needs a delivery to be run.</param>
        public Option(string text, ICommand processCommand, string id = null, string imageId = null, bool visibleIfPossible = false, bool requiredDelivery = false)
        {
            Id = id;
            _text = text;
            _imageId = imageId;
            _visibleIfPossible = visibleIfPossible;
            ProcessCommand = processCommand;
            RequiredDelivery = requiredDelivery;
            VisibilityTags = new ReadOnlyCollection<string>(new List<string>());
            AvailabilityTags = new ReadOnlyCollection<string>(new List<string>());
        }

        #endregion

        #region IOption

        /// <inheritdoc/>
        public string Id { get; }

        /// <inheritdoc/>
        public string Text
        {
            get => _text;
            set
            {
                if (_text != value)
                {
                    _text = value;
                    RaisePropertyChanged(() => Text);
                }
            }
        }

        /// <inheritdoc/>
        public string ImageId
        {
            get => _imageId;
            set
            {
                if (_imageId != value)
                {
                    _imageId = value;
                    RaisePropertyChanged(() => ImageId);
                }
            }
        }

        /// <inheritdoc/>
        public bool IsActive
        {
            get => _isActive;
            set
            {
                if (_isActive != value)
                {
                    _isActive = value;
                    RaisePropertyChanged(() => IsActive);
                }
            }
        }

        /// <inheritdoc/>
        public bool IsEnabled
        {
            get => _isEnabled;
            set
            {
                if (_isEnabled != value)
                {
                    _isEnabled = value;
                    RaisePropertyChanged(() => IsEnabled);
                }
            }
        }

        /// <inheritdoc/>
        public bool VisibleIfPossible
        {
            get => _visibleIfPossible;
            set
            {
                if (_visibleIfPossible != value)
                {
                    _visibleIfPossible = value;
                    RaisePropertyChanged(() => VisibleIfPossible);
                }
            }
        }

        /// <inheritdoc/>
        public bool IsImutable { get; set; }

        /// <inheritdoc/>
        public ICommand ProcessCommand { get; }

        /// <inheritdoc/>
        public ReadOnlyCollection<string> VisibilityTags { get; protected set; }

        /// <inheritdoc/>
        public ReadOnlyCollection<string> AvailabilityTags { get; protected set; }

        #endregion

        #region Properties

        /// <summary>
        /// Whether the option needs a delivery to be run.
        /// </summary>
        public bool RequiredDelivery { get; }

        #endregion
    }
}
