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
    public enum ServiceAssignmentTypeEnum : long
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

        // Names the other parts use for this enum: a name that only differs in spelling
        // from a member above stands for that member; the rest follow on.
        ReopenService = 0x80000000L,
        Picking = 0x100000000L,
        Delivery = 0x200000000L,
        DeliveryOne = 0x400000000L,
        DeliveryTwo = 0x800000000L,
        None = 0x1000000000L,
        AssignDeliveryInPointCorner = 0x2000000000L,
        AssignPicking = 0x4000000000L,
        AssignRemovePointCorner = 0x8000000000L,
        AssignReopenDelivery = 0x10000000000L,
        AssignPickAndAssignDelivery = 0x20000000000L,
        AssignReceiveAndAssignDelivery = 0x40000000000L,
        PICKANDASSIGNDELIVERIES = 0x80000000000L,
        ReceptionDestination = 0x100000000000L,
        ReceiveAndAssign = 0x200000000000L,
        RemovePointCorner = 0x400000000000L,
        Deliveries = 0x800000000000L,
        AssignarRecogidasPuntoRincon = 0x1000000000000L,
        ConfirmPicking = 0x2000000000000L,
        DepartureFromBagToPlatform = 0x4000000000000L,
        Pickings = 0x8000000000000L,
        ServicePicking = 0x10000000000000L,
        AssignarEstadoServicio = 0x20000000000000L,
        Transit = 0x40000000000000L,
        PRE_CLASSIFY_TO_PLATFORM = 0x80000000000000L,
        Release = 0x100000000000000L,
        Dispute = 0x200000000000000L,
        DisputeChapEsc = 0x400000000000000L,
        DisputeEmpEsc = 0x800000000000000L,
        SubEnvase = 0x1000000000000000L,
        PatrulleroCerca = 0x2000000000000000L,
        AssignPassThroughPlatform = PassThroughPlatform,
        AssignPlatform = Platform,
        AssignReviewInPlatform = ReviewInPlatform,
        AssignWithholdInPlatform = WithholdInPlatform,
        AssignArrivalToPlatform = ArrivalToPlatform,
        AssignDepartureToPlatform = DepartureToPlatform,
        AssignArrivalFromPlatform = ArrivalFromPlatform,
        AssignConfirmationPickings = ConfirmationPickings,
        AssignConfirmationDeliveries = ConfirmationDeliveries,
        AssignMarkDeliveries = MarkDeliveries,
        AssignMarkPickings = MarkPickings,
        AssignPreClassifyPlatform = PreClassifyPlatform,
        AssignMarkServices = MarkServices,
        AssignLoadVehicle = LoadVehicle,
        AssignUnloadVehicle = UnloadVehicle,
        AssignRegressionStates = RegressionStates,
        AssignDepartureToPointCornerDestination = DepartureToPointCornerDestination,
        AssignDepositDeliveriesInPointCorner = DepositDeliveriesInPointCorner,
        AssignArrivalFromPointCornerDestination = ArrivalFromPointCornerDestination,
        AssignRemovePickingsFromPointCorner = RemovePickingsFromPointCorner,
        AssignArrivalFromPointCornerOrigin = ArrivalFromPointCornerOrigin,
        AssignMarkTransit = MarkTransit,
        CONFIRMATIONDELIVERIES = ConfirmationDeliveries,
        DEPARTURETOPOINTCORNERDESTINATION = DepartureToPointCornerDestination,
        DEPOSITDELIVERIESINPOINTCORNER = DepositDeliveriesInPointCorner,
        MARKDELIVERIES = MarkDeliveries,
        PASS_THROUGH_PLATFORM = PassThroughPlatform,
        WithHoldInPlatform = WithholdInPlatform,
        Loading = LoadVehicle,
        Unloading = UnloadVehicle,
        Load = LoadVehicle,
        Unload = UnloadVehicle,
        ReopenedDeliveries = ReopenDeliveries,
        Reopen = ReopenDeliveries,
        PreClassifyInPlatform = PreClassifyPlatform,
        ArrivalFromPointCornerForDestination = ArrivalFromPointCornerDestination,
        DepartureToPointCornerForDestination = DepartureToPointCornerDestination,
        NotificationReviewInPlatform = ReviewInPlatform,
        NotificationWithholdInPlatform = WithholdInPlatform,
        Review = ReviewInPlatform,
        PlatformReview = ReviewInPlatform,
        PlatformWithhold = WithholdInPlatform,
        PlatformPass = PassThroughPlatform,
        ConfirmDeliveries = ConfirmationDeliveries,
        ConfirmPickings = ConfirmationPickings,
    }
}
