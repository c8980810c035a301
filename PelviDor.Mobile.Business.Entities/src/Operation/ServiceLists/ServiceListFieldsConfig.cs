using System.Collections.Generic;

namespace PelviDor.Mobile.Business.Entities.Operation.ServiceLists
{
    /// <summary>
    /// Lists the configuration for the fields of Services List Profile.
    /// </summary>
    public class ServiceListFieldsConfig
    {
        /// <summary>
        /// Gets the field configured items.
        /// </summary>
        public List<ServiceListFieldsConfigSetting> Settings { get; set; }
    }
}
