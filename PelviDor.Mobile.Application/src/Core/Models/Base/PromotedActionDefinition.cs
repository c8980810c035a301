/*
 * Bindable description of a promoted action: a required command plus its colour, image id and
 * visibility. The command is fixed at construction, while the other three raise change
 * notifications only when their value actually changes.
 */
using System;
using System.Drawing;
using System.Windows.Input;
using JalvaNex.Libraries.Core.Models;

namespace PelviDor.Mobile.Application.Core.Models.Base
{
    public class PromotedActionDefinition : Model
    {
        #region Fields

        private Color _color;
        private string _imageId;
        private bool _isVisible;

        /// <summary>
        /// Readonly and exposed only through a getter, so the command bound to the action cannot be
        /// swapped after construction.
        /// </summary>
        private readonly ICommand _promotedActionCommand;

        #endregion

        #region Properties

        public Color Color
        {
            get { return _color; }
            set
            {
                if (_color != value)
                {
                    _color = value;
                    RaisePropertyChanged(() => Color);
                }
            }
        }

        public string ImageId
        {
            get { return _imageId; }
            set
            {
                if (_imageId != value)
                {
                    _imageId = value;
                    RaisePropertyChanged(() => ImageId);
                }
            }
        }

        public bool IsVisible
        {
            get { return _isVisible; }
            set
            {
                if (_isVisible != value)
                {
                    _isVisible = value;
                    RaisePropertyChanged(() => IsVisible);
                }
            }
        }

        public ICommand PromotedActionCommand
        {
            get { return _promotedActionCommand; }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Rejects a null command with ArgumentNullException before any field is set; otherwise
        /// imageId defaults to null when omitted.
        /// </summary>
        public PromotedActionDefinition(ICommand promotedActionCommand, Color color, string imageId = null)
        {
            if (promotedActionCommand == null)
            {
                throw new ArgumentNullException("promotedActionCommand");
            }

            _promotedActionCommand = promotedActionCommand;
            ImageId = imageId;
            // Every new action starts visible; callers hide it later by setting IsVisible to
            // false.
            IsVisible = true;
            Color = color;
        }

        #endregion
    }
}
