/*
 * Serves as the base for the bindable configuration entries. It keeps the fields shared by every
 * entry kind and copies them from a ConfigurationBase in LoadProperties, which subclasses override
 * and await before they add their own values. Each property setter stores a new value and raises a
 * change notification only when it differs, so reloading unchanged data stays quiet.
 */
using PelviDor.Mobile.Business.Entities.Configuration;
using PelviDor.Mobile.Libraries.Interfaces.Configuration;
using JalvaNex.Libraries.Core.Models;
using System.Threading.Tasks;

namespace PelviDor.Mobile.Application.Core.Models.Configuration
{
    public class ConfigurationModel : Model
    {
        #region Private Members

        /// <summary>
        /// Keeps the entity LoadProperties was last given; the setter compares by reference, so a
        /// different object with equal data still notifies.
        /// </summary>
        private ConfigurationBase _parentConfiguration;
        private ConfigurationKindEnum _configurationKind;
        private string _description;
        /// <summary>
        /// LoadProperties here never sets Active; subclasses decide it, or it stays false.
        /// </summary>
        private bool _active;
        private string _value;
        private string _persistenceKey;
        private int _order;

        #endregion Private Members

        #region Properties

        /// <summary>
        /// Gets or sets the Parent Configuration
        /// </summary>
        public ConfigurationBase ParentConfiguration
        {
            get => _parentConfiguration;
            set
            {
                if (!ReferenceEquals(_parentConfiguration, value))
                {
                    _parentConfiguration = value;
                    RaisePropertyChanged(() => ParentConfiguration);
                }
            }
        }

        /// <summary>
        /// Gets or sets the Configuration Kind
        /// </summary>
        public ConfigurationKindEnum ConfigurationKind
        {
            get => _configurationKind;
            set
            {
                if (_configurationKind != value)
                {
                    _configurationKind = value;
                    RaisePropertyChanged(() => ConfigurationKind);
                }
            }
        }

        /// <summary>
        /// Gets or sets the description
        /// </summary>
        public string Description
        {
            get => _description;
            set
            {
                // String inequality compares contents, so assigning an equal string raises
                // nothing.
                if (_description != value)
                {
                    _description = value;
                    RaisePropertyChanged(() => Description);
                }
            }
        }

        /// <summary>
        /// Gets or sets whether it is active
        /// </summary>
        public bool Active
        {
            get => _active;
            set
            {
                if (_active != value)
                {
                    _active = value;
                    RaisePropertyChanged(() => Active);
                }
            }
        }

        /// <summary>
        /// Gets or sets the Value
        /// </summary>
        public string Value
        {
            get => _value;
            set
            {
                if (_value != value)
                {
                    _value = value;
                    RaisePropertyChanged(() => Value);
                }
            }
        }

        /// <summary>
        /// Gets or sets the persistence key
        /// </summary>
        public string PersistenceKey
        {
            get => _persistenceKey;
            set
            {
                if (_persistenceKey != value)
                {
                    _persistenceKey = value;
                    RaisePropertyChanged(() => PersistenceKey);
                }
            }
        }

        /// <summary>
        /// Gets or sets the order
        /// </summary>
        public int Order
        {
            get => _order;
            set
            {
                if (_order != value)
                {
                    _order = value;
                    RaisePropertyChanged(() => Order);
                }
            }
        }

        #endregion Properties

        #region Public Methods

        /// <summary>
        /// Load Properties
        /// </summary>
        public virtual Task LoadProperties(ConfigurationBase configurationBase)
        {
            // A null configurationBase passes this line and then throws NullReferenceException on
            // the next one; each field that changes raises its own notification in this order.
            ParentConfiguration = configurationBase;
            Description = configurationBase.Description;
            Value = configurationBase.Value;
            PersistenceKey = configurationBase.ConfigurationPersistenceKey;
            Order = configurationBase.Order;
            ConfigurationKind = configurationBase.ConfigurationKind;

            // Nothing is awaited here; the completed task lets overrides await the base call and
            // then read the copied fields such as Value.
            return Task.FromResult(true);
        }

        #endregion Public Methods
    }
}
