/*
 * A search filter with id, description, search type and value.
 */
using System;

namespace PelviDor.Mobile.Business.Entities.Operation.ServiceLists
{
    public class ServiceListFieldFilter
    {
        public string Id { get; set; }

        public string Description { get; set; }

        /// <summary>
        /// A public field, not a property, unlike the other members.
        /// </summary>
        public ControlSearchTypeEnum Type;

        public string Value { get; set; }
    }
}
