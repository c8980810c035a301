using System.Collections.Generic;

namespace PelviDor.Mobile.Business.Entities.Operation.ServiceLists
{
    /// <summary>
    /// Per-field settings for a service-list profile, each split into delivery, picking and common
    /// variants.
    /// </summary>
    public class ServiceListFieldsConfigSetting
    {
        /// <summary>
        /// Gets the identifier of the field configured element.
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// Gets bindings to apply into the fields by configuration settings
        /// </summary>
        public Bindings Bindings { get; set; }

        /// <summary>
        /// Gets the filters for the erach search type available (Delivery, Picking and common filters) by configuration settings
        /// </summary>
        public SearchFilters SearchFilters { get; set; }

        /// <summary>
        /// Gets the type of the search to apply for search bar
        /// </summary>
        public ControlSearchTypeEnum ControlSearchType { get; set; }

        /// <summary>
        /// Gets the search hints to apply for search bar
        /// </summary>
        public List<KeyValuePair<string, string>> ControlSearchHint { get; set; }

        /// <summary>
        /// Gets the order of the field item in the container
        /// </summary>
        public int Order { get; set; }

        /// <summary>
        /// Indicate if the field of the container has to be hideable
        /// </summary>
        public bool AllowHide { get; set; }

        /// <summary>
        /// Indicate if the field of the container is not visible for the non documented services
        /// </summary>
        public bool ApplyToNonDocumented { get; set; }

        /// <summary>
        /// Indicate if the field of the container has to search filters in the field
        /// </summary>
        public bool SearchAllowed { get; set; }

        /// <summary>
        /// Indicate if the field of the container has to be visible by default
        /// </summary>
        public bool DisplayByDefault { get; set; }

        /// <summary>
        /// If te preview of the text is custom
        /// </summary>
        public List<KeyValuePair<string, string>> DisplayFormat { get; set; }

        /// <summary>
        /// Name of the icon shown for the field.
        /// </summary>
        public string IconName { get; set; }
    }

    /// <summary>
    /// Filter expressions, kept as strings, for each search context.
    /// </summary>
    public class SearchFilters
    {
        public string Delivery { get; set; }

        public string Picking { get; set; }

        public string Common { get; set; }
    }

    /// <summary>
    /// Bound field names for each search context. Any of these lists may be null.
    /// </summary>
    public class Bindings
    {
        public List<string> Delivery { get; set; }

        public List<string> Picking { get; set; }

        public List<string> Common { get; set; }
    }
}
