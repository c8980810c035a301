/*
 * Shared base for profile-driven menu options: each subclass supplies Category, Order and
 * UpdateAsync, while this class holds the observable state a menu binds to. The constructor stores
 * a non-null parameter string, which is also exposed as Id and OwnerId. Most setters raise a
 * change notification only when the value actually changes, and Counter also notifies
 * IsCounterVisible. The command is attached afterwards through SetProcessCommand, so
 * ProcessCommand is null until that call.
 */
using JalvaNex.Libraries.Core.Models;
using JalvaNex.Libraries.Core.Services.ApplicationContext.Model.Interfaces;
using PelviDor.Mobile.Business.Entities.UserManagement.Profile;
using PelviDor.Mobile.Libraries.Interfaces.Device;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;

namespace PelviDor.Mobile.Business.Logic.UserManagement.MenuOptions
{
    public abstract class ProfileMenuOptionBase : Model, IProfileMenuOption
    {
        /// <summary>
        /// Starts at 0, so options whose UpdateAsync never sets Counter keep IsCounterVisible
        /// false.
        /// </summary>
        private int _counter;
        private string _text;
        private bool _belongsToCurrentContext;
        private string _imageId;
        private bool _isActive;
        private bool _isEnabled;
        /// <summary>
        /// Written only by SetProcessCommand.
        /// </summary>
        private ICommand _processCommand;
        private bool _isImutable;
        private bool _visibleIfPossible;

        public abstract ProfileParameterCategoryEnum Category { get; }

        public abstract int Order { get; }

        /// <summary>
        /// Subclasses set Text here and, for counting options, Counter; callers await it to refresh
        /// the option.
        /// </summary>
        public abstract Task UpdateAsync();

        public string Parameter { get; }

        public int Counter
        {
            get => _counter;
            set
            {
                // Equality guard: assigning the same count again raises nothing, e.g. 3 then 3
                // yields a single pair of notifications.
                if (_counter != value)
                {
                    _counter = value;
                    RaisePropertyChanged(() => Counter);
                    // Raised even when visibility does not flip, e.g. 2 to 5 keeps it true but
                    // still notifies.
                    RaisePropertyChanged(() => IsCounterVisible);
                }
            }
        }

        /// <summary>
        /// Derived from Counter; the Counter setter raises its change notification whenever
        /// Counter changes.
        /// </summary>
        public bool IsCounterVisible => (this.Counter > 0);

        public string Text
        {
            get => _text;
            set
            {
                // Strings compare by value, so setting the same title on every UpdateAsync call
                // raises no notification after the first.
                if (_text != value)
                {
                    _text = value;
                    RaisePropertyChanged(() => Text);
                }
            }
        }

        /// <summary>
        /// Parameter is never null after construction, so this cannot throw; ToString on a string
        /// returns the same text, which makes OwnerId and Id equal.
        /// </summary>
        public string OwnerId => this.Parameter.ToString();

        public bool BelongsToCurrentContext
        {
            get => _belongsToCurrentContext;
            set
            {
                if (_belongsToCurrentContext != value)
                {
                    _belongsToCurrentContext = value;
                    RaisePropertyChanged(() => BelongsToCurrentContext);
                }
            }
        }

        public string Id => this.Parameter.ToString();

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
        
        /// <summary>
        /// Null until SetProcessCommand runs, and setting it raises no change notification.
        /// </summary>
        public ICommand ProcessCommand => _processCommand;

        /// <summary>
        /// Each read builds a new empty collection, so the tags are always empty and successive
        /// reads return different instances.
        /// </summary>
        public ReadOnlyCollection<string> VisibilityTags => new ReadOnlyCollection<string>(new List<string>());

        public ReadOnlyCollection<string> AvailabilityTags => new ReadOnlyCollection<string>(new List<string>());

        /// <summary>
        /// A plain property, without the equality check or notification the other settable
        /// properties use.
        /// </summary>
        public bool IsImutable
        {
            get => this._isImutable;
            set => this._isImutable = value;
        }

        public bool VisibleIfPossible
        {
            set
            {
                if (this._visibleIfPossible != value)
                {
                    this._visibleIfPossible = value;
                    RaisePropertyChanged(() => VisibleIfPossible);
                }
            }
            get => this._visibleIfPossible;
        }

        public ProfileMenuOptionBase(string parameter)
        {
            // Rejects null up front so that Id and OwnerId, which call ToString on Parameter,
            // never see null.
            this.Parameter = parameter ?? throw new ArgumentNullException(nameof(parameter));
        }

        public void SetProcessCommand(ICommand processCommand)
        {
            // May be called more than once; the last command passed in replaces any earlier one.
            this._processCommand = processCommand;
        }
    }
}
