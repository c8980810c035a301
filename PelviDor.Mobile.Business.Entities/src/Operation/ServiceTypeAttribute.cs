/*
 * An attribute that tags a code element with a single ServiceTypeEnum value, fixed at construction
 * and readable through ServiceType.
 */
using System;
using System.Linq;

namespace PelviDor.Mobile.Business.Entities.Operation
{
    /// <summary>
    /// Allowed on any target, at most once per element, and not passed to derived classes.
    /// </summary>
    [AttributeUsage(AttributeTargets.All, Inherited = false, AllowMultiple = false)]
    public sealed class ServiceTypeAttribute : Attribute
    {
        public ServiceTypeEnum ServiceType { get; }

        public ServiceTypeAttribute(ServiceTypeEnum serviceType)
        {
            ServiceType = serviceType;
        }
    }
}
