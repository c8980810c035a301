/*
 * Maps a service type to its volume-classification class and creates a new instance of that class
 * on each request.
 */
namespace PelviDor.Mobile.Business.Logic.Operation
{
	using System;
	using System.Collections.Generic;

	using PelviDor.Mobile.Business.Entities.Operation;

	internal static class VolumesFactory
    {
        /// <summary>
        /// Filled once in the static constructor and only read after that.
        /// </summary>
        private static Dictionary<ServiceTypeEnum, Type> _volumesTypes;

        static VolumesFactory()
        {
            _volumesTypes = new Dictionary<ServiceTypeEnum, Type>();
            _volumesTypes.Add(ServiceTypeEnum.DELIVERIES, typeof(DeliveriesVolumesManagement));
            _volumesTypes.Add(ServiceTypeEnum.PICKINGSPH, typeof(PickingVolumesManagement));
        }

        /// <summary>
        /// Only DELIVERIES and PICKINGSPH are registered; any other type throws
        /// InvalidOperationException naming the type.
        /// </summary>
        public static VolumesManagementBase GetServiceLogic(ServiceTypeEnum serviceType)
        {
            if (!_volumesTypes.ContainsKey(serviceType))
            {
                throw new InvalidOperationException(string.Format("The service type '{0}' does not exist.", serviceType.ToString("G")));
            }

            return (VolumesManagementBase)Activator.CreateInstance(_volumesTypes[serviceType]);
        }
    }
}
