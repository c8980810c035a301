using System;

namespace PelviDor.Mobile.Business.Entities.Operation
{
    /// <summary>
    /// Each member is a distinct bit, so assignment types can be combined in one value. Each
    /// ServiceType attribute names which service kinds the assignment applies to. Unknown,
    /// MarkServices and RegressionStates apply to both deliveries and pickings. Unknown is 0x1, not
    /// 0, so it is a real bit. The highest member, MarkTransit, is 0x40000000, the last single bit
    /// below the sign bit of a signed 32-bit int, so another member would need 0x80000000, which is
    /// negative as an int, or a wider underlying type.
    /// </summary>
    [Flags]
    public enum ServiceAssignmentTypeEnum
    {
        [ServiceType(ServiceTypeEnum.Delivery|ServiceTypeEnum.Picking)]
        Unknown = 0x1,
        [ServiceType(ServiceTypeEnum.Delivery)]
        Platform = 0x2,
        [ServiceType(ServiceTypeEnum.Delivery)]
        AutoAssignDelivery = 0x4,
        [ServiceType(ServiceTypeEnum.Picking)]
        AutoAssignPicking = 0x8,
        [ServiceType(ServiceTypeEnum.Delivery)]
        ReopenDeliveries = 0x10,
        [ServiceType(ServiceTypeEnum.Delivery)]
        PassThroughPlatform = 0x20,
        [ServiceType(ServiceTypeEnum.Delivery)]
        AssignInPointCorner = 0x40,
        [ServiceType(ServiceTypeEnum.Delivery)]
        RemoveFromPointCorner = 0x80,
        [ServiceType(ServiceTypeEnum.Delivery)]
        WithholdInPlatform = 0x100,
        [ServiceType(ServiceTypeEnum.Delivery)]
        ReviewInPlatform = 0x200,
        [ServiceType(ServiceTypeEnum.Picking)]
        DepartureToPlatform = 0x400,
        [ServiceType(ServiceTypeEnum.Picking)]
        ArrivalToPlatform = 0x800,
        [ServiceType(ServiceTypeEnum.Delivery)]
        ArrivalFromPlatform = 0x1000,
        [ServiceType(ServiceTypeEnum.Picking)]
        ConfirmationPickings = 0x2000,
        [ServiceType(ServiceTypeEnum.Delivery)]
        ConfirmationDeliveries = 0x4000,
        [ServiceType(ServiceTypeEnum.Delivery)]
        MarkDeliveries = 0x8000,
        [ServiceType(ServiceTypeEnum.Picking)]
        MarkPickings = 0x10000,
        [ServiceType(ServiceTypeEnum.Delivery|ServiceTypeEnum.Picking)]
        MarkServices = 0x20000,
        [ServiceType(ServiceTypeEnum.Delivery)]
        PreClassifyPlatform = 0x40000,
        [ServiceType(ServiceTypeEnum.Delivery)]
        LoadVehicle = 0x80000,
        [ServiceType(ServiceTypeEnum.Delivery)]
        UnloadVehicle = 0x100000,
        [ServiceType(ServiceTypeEnum.Delivery)]
        PickAndAssignDeliveryForDistribution = 0x200000,
        [ServiceType(ServiceTypeEnum.Delivery)]
        ReceiveAndAssignDeliveryForDistribution = 0x400000,
        [ServiceType(ServiceTypeEnum.Delivery | ServiceTypeEnum.Picking)]
        RegressionStates = 0x800000,
        [ServiceType(ServiceTypeEnum.Delivery)]
        DepartureToPointCornerDestination = 0x1000000,
        [ServiceType(ServiceTypeEnum.Delivery)]
        DepositDeliveriesInPointCorner = 0x2000000,
        [ServiceType(ServiceTypeEnum.Delivery)]
        ArrivalFromPointCornerDestination = 0x4000000,
        [ServiceType(ServiceTypeEnum.Picking)]
        AssignPickingsInPointCorner = 0x8000000,
        [ServiceType(ServiceTypeEnum.Picking)]
        RemovePickingsFromPointCorner = 0x10000000,
        [ServiceType(ServiceTypeEnum.Picking)]
        ArrivalFromPointCornerOrigin = 0x20000000,
        [ServiceType(ServiceTypeEnum.Delivery)]
        MarkTransit = 0x40000000,
    }
}
