/*
 * Adapts a group of profile menu options to the IOption shape used by menus. Text and ImageId
 * forward to the base Title and Icon, Id is exposed explicitly, and the visibility and
 * availability tag lists are always empty. Expanding the group calls a callback with the group's
 * id, but only on a change from collapsed to expanded. A process command given at construction is
 * exposed for the view to run. The copy constructor leaves both the command and the callback null.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using PelviDor.Mobile.Business.Logic.Common;
using PelviDor.Mobile.Libraries.Interfaces.Device;
using JalvaNex.Libraries.Core.Services.ApplicationContext.Model.Interfaces;
using System.Linq.Expressions;
using System.Collections.ObjectModel;

namespace PelviDor.Mobile.Application.Core.Models.MenuOptions
{
    /// <summary>
    /// Represents items to be used in menus generated methods.
    /// </summary>
    public class MenuOptionsGroupItem : GroupItem<IProfileMenuOption>, IOption
    {

        #region Fields
        /// <summary>
        /// Supplied only by the constructor that takes a collection; otherwise it is null, so
        /// expanding does nothing beyond the change notification.
        /// </summary>
        private readonly Action<string> _onGroupExpandedAction;
        private bool _isExpanded;
        private bool _isImutable;
        private bool _isActive;
        private bool _isEnabled;
        private readonly ICommand _processCommand;
        private bool _visibleIfPossible;
        #endregion
        #region Properties

        public override bool IsExpanded
        {
            get => _isExpanded;
            set
            {
                if (_isExpanded != value)
                {
                    _isExpanded = value;
                    RaisePropertyChanged(() => IsExpanded);
                    // Runs after the notification and only on a transition to true, so collapsing
                    // never calls the callback, and setting true twice calls it once.
                    if (_isExpanded)
                    {
                        OnGroupExpanded();
                    }
                }
            }
        }

        /// <summary>
        /// A new empty read-only list is built on each read, so no tags can be added through it.
        /// </summary>
        public ReadOnlyCollection<string> VisibilityTags => new ReadOnlyCollection<string>(new List<string>());

        public ReadOnlyCollection<string> AvailabilityTags => new ReadOnlyCollection<string>(new List<string>());

        /// <summary>
        /// Unlike the other flags, this setter raises no change notification, so bindings do not
        /// see updates.
        /// </summary>
        public bool IsImutable 
        {
            get => _isImutable;
            set 
            {
                _isImutable = value;
            }
        }

        public string Text
        {
            get
            {
                return Title;
            }
            set
            {
                Title = value;
            }
        }

        public string ImageId
        {
            get
            {
                return Icon;
            }
            set
            {
                Icon = value;
            }
        }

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

        public ICommand ProcessCommand => _processCommand;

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

        /// <summary>
        /// Explicit implementation that forwards to the base Id, which is also the value the
        /// expansion callback receives.
        /// </summary>
        string IOption.Id => Id;

        #endregion

        #region Constructor
        /// <summary>
        /// Copies through the base only; the command and the expansion callback stay null.
        /// </summary>
        public MenuOptionsGroupItem(GroupItem<IProfileMenuOption> groupItemToCopy) : base(groupItemToCopy) 
        {
        }

        public MenuOptionsGroupItem(string id, string title, IEnumerable<IProfileMenuOption> collection, Action<string> onGroupExpandedAction, ICommand processCommand, int order = 0, string icon= "") : base(id, title, collection, order, icon) 
        {
            _onGroupExpandedAction = onGroupExpandedAction;
            _processCommand = processCommand;
        }

        /// <summary>
        /// Passes listenChildrenChanges to the base; no expansion callback is stored here.
        /// </summary>
        public MenuOptionsGroupItem(string id, string title, ICommand processCommand, int order = 0, bool listenChildrenChanges = true, string icon = "") : base(id, title, order, listenChildrenChanges, icon)
        {
            _processCommand = processCommand;
        }


        #endregion

        #region Private
        private void OnGroupExpanded()
        {
            _onGroupExpandedAction?.Invoke(Id);
        }
        #endregion

    }
}
