/*
 * Exposes the stored Value through GetValue without conversion, because LoadProperties and the
 * slider logic come unchanged from the base.
 */
using PelviDor.Mobile.Libraries.Interfaces.Configuration;

namespace PelviDor.Mobile.Application.Core.Models.Configuration
{
    public class ConfigurationNumericPlannedRouteStartTime : ConfigurationModel
    {
        #region Public Methods

        /// <summary>
        /// Get Value from EfectiveValue
        /// </summary>
        public string GetValue()
        {
            return Value;
        }

        #endregion Public Methods
    }
}
