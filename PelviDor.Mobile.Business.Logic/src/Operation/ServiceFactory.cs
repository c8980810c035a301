/*
 * Maps each service type to one shared logic object, built when the singleton is first created.
 * Callers go through Instance and then GetServiceLogic, and get the same object for a given type
 * on every call.
 */
using System;
using System.Collections.Generic;
using PelviDor.Mobile.Business.Entities.Operation;

namespace PelviDor.Mobile.Business.Logic.Operation
{
    public class ServiceFactory
    {
        private readonly Dictionary<ServiceTypeEnum, ServiceLogicBaseClass> _serviceTypes;

        private static ServiceFactory _instance;

        /// <summary>
        /// Private, so Instance is the only way to obtain a factory.
        /// </summary>
        private ServiceFactory()
        {
            _serviceTypes = new Dictionary<ServiceTypeEnum, ServiceLogicBaseClass>
            {
                {ServiceTypeEnum.Delivery, new DeliveryService()},
                {ServiceTypeEnum.Picking, new PickingService()},
                {ServiceTypeEnum.NonDocumentedDelivery, new NonDocumentedDeliveryService()},
                {ServiceTypeEnum.NonDocumentedPicking, new NonDocumentedPickingService()}
            };
        }

        /// <summary>
        /// Created on first read; later reads return the stored instance.
        /// </summary>
        public static ServiceFactory Instance => _instance ?? (_instance = new ServiceFactory());

        public ServiceLogicBaseClass GetServiceLogic(ServiceTypeEnum serviceType)
        {
            // A type without a registered logic object throws here instead of returning null.
            if (!_serviceTypes.ContainsKey(serviceType))
            {
                throw new InvalidOperationException($"The message type '{serviceType:G}' does not exist.");
            }

            return _serviceTypes[serviceType];
        }
    }
}
