/*
 * Holds a configuration entry's minimum length, maximum length and multi-line flag as properties
 * that notify listeners, filled from a ConfigurationAlphaNumeric once the base model has loaded
 * its shared fields. Each setter stores a new value and raises a change notification only when the
 * value differs, so reloading equal values stays silent. LoadProperties awaits the base load
 * before it copies the three values through these setters.
 */
using System.Linq.Expressions;
using PelviDor.Mobile.Libraries.Interfaces.Configuration;
using System.Threading.Tasks;

namespace PelviDor.Mobile.Application.Core.Models.Configuration
{
    /// <summary>
    /// Alphanumeric setting with length limits and a multi-line flag.
    /// </summary>
    public class ConfigurationAlphaNumericModel : ConfigurationModel
    {
        #region Attributes
        int _minLength;
        int _maxLength;
        bool _multiLine;
        #endregion
        #region Properties
        public int MinLength 
        {
            get => _minLength;
            set 
            {
                if (_minLength != value) 
                {
                    _minLength = value;
                    RaisePropertyChanged(() => MinLength);
                }
            }
        }
        public int MaxLength 
        {
            get => _maxLength;
            set 
            {
                if (_maxLength != value) 
                {
                    _maxLength = value;
                    RaisePropertyChanged(() => MaxLength);
                }
            }
        }

        public bool MultiLine
        {
            get => _multiLine;
            set
            {
                if (_multiLine != value)
                {
                    _multiLine = value;
                    RaisePropertyChanged(() => MultiLine);
                }
            }
        }
        #endregion
        #region Methods
        /// <summary>
        /// configurationBase must be a ConfigurationAlphaNumeric. Any other type makes the cast
        /// null and the reads throw.
        /// </summary>
        public async override Task LoadProperties(ConfigurationBase configurationBase)
        {
            // The base load finishes first, so the shared fields are in place before the length
            // and multi-line values change.
            await base.LoadProperties(configurationBase);
            // The source is cast again on each line. Assigning through the properties rather than
            // the fields means every changed value notifies listeners.
            MinLength = (configurationBase as ConfigurationAlphaNumeric).MinLength;
            MaxLength = (configurationBase as ConfigurationAlphaNumeric).MaxLength;
            MultiLine = (configurationBase as ConfigurationAlphaNumeric).MultiLine;
        }
        #endregion
    }
}
