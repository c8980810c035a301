/*
 * Gives each kind of service assignment a value in a 64-bit flag set, so several kinds can be held
 * in one long and tested bit by bit. The first block takes the single bits 0x1 through 0x40000000
 * and tags each with a ServiceType attribute built from ServiceTypeEnum flags. The names after it
 * either reuse one of those bits, take a single bit of their own from 0x100000000 upward, or set
 * the sign bit together with two lower bits. A reused bit means a shared value, so the value alone
 * does not say which name was used.
 */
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
        /// <summary>
        /// The attribute argument is a ServiceTypeEnum flag set: Delivery | Picking is 0x2 | 0x4 =
        /// 0x6, so it carries both kind bits at once.
        /// </summary>
        [ServiceType(ServiceTypeEnum.Delivery|ServiceTypeEnum.Picking)]
        Unknown = 0x1,
        [ServiceType(ServiceTypeEnum.Delivery)]
        Platform = 0x2,
        /// <summary>
        /// Bits combine without overlap: AutoAssignDelivery | AutoAssignPicking is 0x4 | 0x8 = 0xC,
        /// and HasFlag(AutoAssignPicking) on 0xC is true because 0xC &amp; 0x8 equals 0x8.
        /// </summary>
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
        /// <summary>
        /// DepartureToPlatform and ArrivalToPlatform are tagged Picking, while ArrivalFromPlatform,
        /// two bits further on, is tagged Delivery.
        /// </summary>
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
        /// <summary>
        /// The point-corner bits split by kind: 0x1000000 to 0x4000000 are tagged Delivery,
        /// 0x8000000 to 0x20000000 are tagged Picking.
        /// </summary>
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
        /// <summary>
        /// After MarkTransit, bit 31 (0x80000000) is held by no single-bit name, and the later
        /// single-bit names carry no ServiceType attribute at all.
        /// </summary>
        [ServiceType(ServiceTypeEnum.Delivery)]
        MarkTransit = 0x40000000,

        // Names the other parts use for this enum: a name set to another member stands for
        // that member (the callers set and read it under both names); the rest follow on.
        Picking = 0x100000000L,
        /// <summary>
        /// Delivery here is 0x4, the AutoAssignDelivery bit, not the 0x2 of
        /// ServiceTypeEnum.Delivery, while Picking just above is bit 32 of its own rather than
        /// AutoAssignPicking's 0x8.
        /// </summary>
        [ServiceType(ServiceTypeEnum.Delivery)]
        Delivery = AutoAssignDelivery,
        /// <summary>
        /// DeliveryOne is bit 34, so bit 33 (0x200000000) is skipped; from here each name takes the
        /// next bit up, ending with PatrulleroCerca at bit 61.
        /// </summary>
        DeliveryOne = 0x400000000L,
        DeliveryTwo = 0x800000000L,
        /// <summary>
        /// None is bit 36, not 0, so a zero value does not equal None and HasFlag(None) is false
        /// unless bit 36 is set.
        /// </summary>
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
        /// <summary>
        /// Every name set to a first-block member carries the same ServiceType attribute as that
        /// member, so reading the attribute from the alias's own field gives the same kinds.
        /// </summary>
        [ServiceType(ServiceTypeEnum.Delivery)]
        AssignPassThroughPlatform = PassThroughPlatform,
        [ServiceType(ServiceTypeEnum.Delivery)]
        AssignPlatform = Platform,
        [ServiceType(ServiceTypeEnum.Delivery)]
        AssignReviewInPlatform = ReviewInPlatform,
        [ServiceType(ServiceTypeEnum.Delivery)]
        AssignWithholdInPlatform = WithholdInPlatform,
        [ServiceType(ServiceTypeEnum.Picking)]
        AssignArrivalToPlatform = ArrivalToPlatform,
        [ServiceType(ServiceTypeEnum.Picking)]
        AssignDepartureToPlatform = DepartureToPlatform,
        [ServiceType(ServiceTypeEnum.Delivery)]
        AssignArrivalFromPlatform = ArrivalFromPlatform,
        [ServiceType(ServiceTypeEnum.Picking)]
        AssignConfirmationPickings = ConfirmationPickings,
        [ServiceType(ServiceTypeEnum.Delivery)]
        AssignConfirmationDeliveries = ConfirmationDeliveries,
        [ServiceType(ServiceTypeEnum.Delivery)]
        AssignMarkDeliveries = MarkDeliveries,
        [ServiceType(ServiceTypeEnum.Picking)]
        AssignMarkPickings = MarkPickings,
        [ServiceType(ServiceTypeEnum.Delivery)]
        AssignPreClassifyPlatform = PreClassifyPlatform,
        /// <summary>
        /// AssignMarkServices keeps both kinds, 0x6, like MarkServices.
        /// </summary>
        [ServiceType(ServiceTypeEnum.Delivery|ServiceTypeEnum.Picking)]
        AssignMarkServices = MarkServices,
        [ServiceType(ServiceTypeEnum.Delivery)]
        AssignLoadVehicle = LoadVehicle,
        [ServiceType(ServiceTypeEnum.Delivery)]
        AssignUnloadVehicle = UnloadVehicle,
        [ServiceType(ServiceTypeEnum.Delivery | ServiceTypeEnum.Picking)]
        AssignRegressionStates = RegressionStates,
        [ServiceType(ServiceTypeEnum.Delivery)]
        AssignDepartureToPointCornerDestination = DepartureToPointCornerDestination,
        [ServiceType(ServiceTypeEnum.Delivery)]
        AssignDepositDeliveriesInPointCorner = DepositDeliveriesInPointCorner,
        [ServiceType(ServiceTypeEnum.Delivery)]
        AssignArrivalFromPointCornerDestination = ArrivalFromPointCornerDestination,
        [ServiceType(ServiceTypeEnum.Picking)]
        AssignRemovePickingsFromPointCorner = RemovePickingsFromPointCorner,
        [ServiceType(ServiceTypeEnum.Picking)]
        AssignArrivalFromPointCornerOrigin = ArrivalFromPointCornerOrigin,
        [ServiceType(ServiceTypeEnum.Delivery)]
        AssignMarkTransit = MarkTransit,
        /// <summary>
        /// Because these upper-case names equal their originals, a switch cannot hold case labels
        /// for both CONFIRMATIONDELIVERIES and ConfirmationDeliveries; the compiler rejects the
        /// duplicate.
        /// </summary>
        [ServiceType(ServiceTypeEnum.Delivery)]
        CONFIRMATIONDELIVERIES = ConfirmationDeliveries,
        [ServiceType(ServiceTypeEnum.Delivery)]
        DEPARTURETOPOINTCORNERDESTINATION = DepartureToPointCornerDestination,
        [ServiceType(ServiceTypeEnum.Delivery)]
        DEPOSITDELIVERIESINPOINTCORNER = DepositDeliveriesInPointCorner,
        [ServiceType(ServiceTypeEnum.Delivery)]
        MARKDELIVERIES = MarkDeliveries,
        [ServiceType(ServiceTypeEnum.Delivery)]
        PASS_THROUGH_PLATFORM = PassThroughPlatform,
        /// <summary>
        /// WithHoldInPlatform differs from WithholdInPlatform only in letter case; both are 0x100,
        /// so a case-insensitive parse gives the same value whichever name it matches.
        /// </summary>
        [ServiceType(ServiceTypeEnum.Delivery)]
        WithHoldInPlatform = WithholdInPlatform,
        [ServiceType(ServiceTypeEnum.Delivery)]
        Loading = LoadVehicle,
        [ServiceType(ServiceTypeEnum.Delivery)]
        Unloading = UnloadVehicle,
        [ServiceType(ServiceTypeEnum.Delivery)]
        Load = LoadVehicle,
        [ServiceType(ServiceTypeEnum.Delivery)]
        Unload = UnloadVehicle,
        [ServiceType(ServiceTypeEnum.Delivery)]
        ReopenService = ReopenDeliveries,
        [ServiceType(ServiceTypeEnum.Delivery)]
        ReopenedDeliveries = ReopenDeliveries,
        [ServiceType(ServiceTypeEnum.Delivery)]
        Reopen = ReopenDeliveries,
        [ServiceType(ServiceTypeEnum.Delivery)]
        PreClassifyInPlatform = PreClassifyPlatform,
        [ServiceType(ServiceTypeEnum.Delivery)]
        ArrivalFromPointCornerForDestination = ArrivalFromPointCornerDestination,
        [ServiceType(ServiceTypeEnum.Delivery)]
        DepartureToPointCornerForDestination = DepartureToPointCornerDestination,
        [ServiceType(ServiceTypeEnum.Delivery)]
        NotificationReviewInPlatform = ReviewInPlatform,
        [ServiceType(ServiceTypeEnum.Delivery)]
        NotificationWithholdInPlatform = WithholdInPlatform,
        [ServiceType(ServiceTypeEnum.Delivery)]
        Review = ReviewInPlatform,
        [ServiceType(ServiceTypeEnum.Delivery)]
        PlatformReview = ReviewInPlatform,
        [ServiceType(ServiceTypeEnum.Delivery)]
        PlatformWithhold = WithholdInPlatform,
        /// <summary>
        /// Find is also 0x100, so testing for Find is the same bit test as for WithholdInPlatform
        /// and every other name set to it.
        /// </summary>
        [ServiceType(ServiceTypeEnum.Delivery)]
        Find = WithholdInPlatform,
        [ServiceType(ServiceTypeEnum.Delivery)]
        PlatformPass = PassThroughPlatform,
        [ServiceType(ServiceTypeEnum.Delivery)]
        ConfirmDeliveries = ConfirmationDeliveries,
        [ServiceType(ServiceTypeEnum.Picking)]
        ConfirmPickings = ConfirmationPickings,
        [ServiceType(ServiceTypeEnum.Delivery)]
        DeliveryAssignment = AutoAssignDelivery,
        [ServiceType(ServiceTypeEnum.Picking)]
        PickingAssignment = AutoAssignPicking,
        /// <summary>
        /// CreateVehicle is LoadVehicle (0x80000) and UpdateVehicle is UnloadVehicle (0x100000), so
        /// each pair is one bit under two names.
        /// </summary>
        [ServiceType(ServiceTypeEnum.Delivery)]
        CreateVehicle = LoadVehicle,
        [ServiceType(ServiceTypeEnum.Delivery)]
        UpdateVehicle = UnloadVehicle,
        /// <summary>
        /// ServiceReview is MarkTransit, 0x40000000.
        /// </summary>
        [ServiceType(ServiceTypeEnum.Delivery)]
        ServiceReview = MarkTransit,
        [ServiceType(ServiceTypeEnum.Delivery)]
        PointCorner = AssignInPointCorner,
        // No single bit is left for the names below that are not set to a member: each is the
        // sign bit plus its own pair of lower bits, so Has() stays exact as long as two of them
        // are not combined.
        RecTrasladoCen = unchecked((long)0x8000000000000000UL) | 0x3L,
        /// <summary>
        /// The unchecked cast is needed because 0x8000000000000000UL is above long.MaxValue.
        /// GuardarArchivo is 0x8000000000000005, negative as a long; its low part 0x5 is Unknown
        /// (0x1) plus AutoAssignDelivery (0x4), so HasFlag on either of those is true for it.
        /// </summary>
        GuardarArchivo = unchecked((long)0x8000000000000000UL) | 0x5L,
        DeliveryWeb = unchecked((long)0x8000000000000000UL) | 0x9L,
        POD = unchecked((long)0x8000000000000000UL) | 0x11L,
        NotDelivery = unchecked((long)0x8000000000000000UL) | 0x21L,
        OnlyPhotosDeliveryWeb = unchecked((long)0x8000000000000000UL) | 0x41L,
        BECInAlmOrigin = unchecked((long)0x8000000000000000UL) | 0x81L,
        StockingAndChangeBec = unchecked((long)0x8000000000000000UL) | 0x101L,
        Portfolio = unchecked((long)0x8000000000000000UL) | 0x201L,
        B = unchecked((long)0x8000000000000000UL) | 0x401L,
        Service = unchecked((long)0x8000000000000000UL) | 0x801L,
        StockPickingDelivered = unchecked((long)0x8000000000000000UL) | 0x1001L,
        /// <summary>
        /// DeliveryNotifyService pairs bit 0 with 0x8000, the MarkDeliveries bit; the low parts
        /// 0x2001 and 0x4001 are not used, so this run of pairs has gaps.
        /// </summary>
        DeliveryNotifyService = unchecked((long)0x8000000000000000UL) | 0x8001L,
        /// <summary>
        /// Explicit values make declaration order irrelevant here, so these aliases can sit between
        /// sign-bit groups without shifting any number.
        /// </summary>
        [ServiceType(ServiceTypeEnum.Delivery)]
        ServiceConfirmation = ConfirmationDeliveries,
        [ServiceType(ServiceTypeEnum.Picking)]
        PublicServiceConfirmation = ConfirmationPickings,
        [ServiceType(ServiceTypeEnum.Delivery)]
        NotifyAboutClosedDelivery = ReopenDeliveries,
        [ServiceType(ServiceTypeEnum.Delivery)]
        ArrivalServiceAssignment = ReceiveAndAssignDeliveryForDistribution,
        [ServiceType(ServiceTypeEnum.Delivery)]
        DepartureServiceAssignment = PickAndAssignDeliveryForDistribution,
        /// <summary>
        /// DocumentationPicking pairs bit 0 with 0x1000000, the DepartureToPointCornerDestination
        /// bit; 0x4000001 is skipped before RouteToPlatform.
        /// </summary>
        DocumentationPicking = unchecked((long)0x8000000000000000UL) | 0x1000001L,
        BranchConfirmationPicking = unchecked((long)0x8000000000000000UL) | 0x2000001L,
        RouteToPlatform = unchecked((long)0x8000000000000000UL) | 0x8000001L,
        DeliveriesFinished = unchecked((long)0x8000000000000000UL) | 0x10000001L,
        PickingToPlatform = unchecked((long)0x8000000000000000UL) | 0x20000001L,
        Return = unchecked((long)0x8000000000000000UL) | 0x40000001L,
        /// <summary>
        /// PlatformToRoute pairs bit 0 with bit 31, the one bit below 32 that no single-bit name
        /// holds.
        /// </summary>
        PlatformToRoute = unchecked((long)0x8000000000000000UL) | 0x80000001L,
        /// <summary>
        /// PickingsFinished pairs bit 0 with bit 32, which is Picking's bit, so HasFlag(Picking) is
        /// true for it.
        /// </summary>
        PickingsFinished = unchecked((long)0x8000000000000000UL) | 0x100000001L,
        DestinationPointCorner = unchecked((long)0x8000000000000000UL) | 0x200000001L,
        FinishTransitByPointCorner = unchecked((long)0x8000000000000000UL) | 0x400000001L,
        TransitByPointCorner = unchecked((long)0x8000000000000000UL) | 0x800000001L,
        FinishServicesInPuntoCorner = unchecked((long)0x8000000000000000UL) | 0x1000000001L,
        FinishTransitByTransporter = unchecked((long)0x8000000000000000UL) | 0x2000000001L,
        Pickups = unchecked((long)0x8000000000000000UL) | 0x4000000001L,
        /// <summary>
        /// DELIVERY_ASSIGNATED pairs bit 0 with bit 40, AssignReopenDelivery's bit; bit 39 is
        /// skipped after Pickups at bit 38.
        /// </summary>
        DELIVERY_ASSIGNATED = unchecked((long)0x8000000000000000UL) | 0x10000000001L,
        DELIVERY_SCANNED = unchecked((long)0x8000000000000000UL) | 0x20000000001L,
        DELIVERY_DONE = unchecked((long)0x8000000000000000UL) | 0x40000000001L,
        DELIVERY_UNDONE = unchecked((long)0x8000000000000000UL) | 0x80000000001L,
        DELIVERY_PHONE_SCANNED = unchecked((long)0x8000000000000000UL) | 0x100000000001L,
        DELIVERY_MANUALLY_SCANNED = unchecked((long)0x8000000000000000UL) | 0x200000000001L,
        DELIVERY_ASSIGNATED_DISTRIBUTION = unchecked((long)0x8000000000000000UL) | 0x400000000001L,
        DELIVERY_IN_DEPOT = unchecked((long)0x8000000000000000UL) | 0x800000000001L,
        DELIVERY_SATURDAY = unchecked((long)0x8000000000000000UL) | 0x1000000000001L,
        DELIVERY_OUT_OF_DATE = unchecked((long)0x8000000000000000UL) | 0x2000000000001L,
        DELIVERY_MERGED = unchecked((long)0x8000000000000000UL) | 0x4000000000001L,
        DELIVERY_WAIT_1 = unchecked((long)0x8000000000000000UL) | 0x8000000000001L,
        DELIVERY_WAIT_2 = unchecked((long)0x8000000000000000UL) | 0x10000000000001L,
        DELIVERY_WAIT_3 = unchecked((long)0x8000000000000000UL) | 0x20000000000001L,
        RECOLLECTION_ASSIGNATED = unchecked((long)0x8000000000000000UL) | 0x40000000000001L,
        RECOLLECTION_SCANNED = unchecked((long)0x8000000000000000UL) | 0x80000000000001L,
        RECOLLECTION_PHONE_SCANNED = unchecked((long)0x8000000000000000UL) | 0x100000000000001L,
        RECOLLECTION_MANUALLY_SCANNED = unchecked((long)0x8000000000000000UL) | 0x200000000000001L,
        RECOLLECTION_OUT_OF_DATE = unchecked((long)0x8000000000000000UL) | 0x400000000000001L,
        RECOLLECTION_WAIT_1 = unchecked((long)0x8000000000000000UL) | 0x800000000000001L,
        RECOLLECTION_WAIT_2 = unchecked((long)0x8000000000000000UL) | 0x1000000000000001L,
        /// <summary>
        /// RECOLLECTION_WAIT_3 pairs bit 0 with bit 61, PatrulleroCerca's bit, the highest pair
        /// partner used in this enum.
        /// </summary>
        RECOLLECTION_WAIT_3 = unchecked((long)0x8000000000000000UL) | 0x2000000000000001L,
        /// <summary>
        /// From here the pairs start from bit 1 instead of bit 0: RECOLLECTION_DONE is the sign bit
        /// with 0x6, Platform plus AutoAssignDelivery, so it does not include Unknown.
        /// </summary>
        RECOLLECTION_DONE = unchecked((long)0x8000000000000000UL) | 0x6L,
        RECOLLECTION_UNDONE = unchecked((long)0x8000000000000000UL) | 0xAL,
        MULTIDELIVERY_DONE = unchecked((long)0x8000000000000000UL) | 0x12L,
        BACK_DELIVERY = unchecked((long)0x8000000000000000UL) | 0x22L,
        DELIVERY_END_DEPORT = unchecked((long)0x8000000000000000UL) | 0x42L,
        RECOLLECTION_END_DEPORT = unchecked((long)0x8000000000000000UL) | 0x82L,
        DELIVERY_BACK_END_DEPORT = unchecked((long)0x8000000000000000UL) | 0x102L,
        MATERIAL_COLLECT = unchecked((long)0x8000000000000000UL) | 0x202L,
        MATERIAL_COLLECTION_MERGED = unchecked((long)0x8000000000000000UL) | 0x402L,
        OVER = unchecked((long)0x8000000000000000UL) | 0x802L,
        OVER_ESP = unchecked((long)0x8000000000000000UL) | 0x1002L,
        RETURN = unchecked((long)0x8000000000000000UL) | 0x2002L,
        /// <summary>
        /// AIR is the sign bit with 0x4002, Platform plus ConfirmationDeliveries; as a long it is
        /// -9223372036854775808 + 16386 = -9223372036854759422, so it sorts below every
        /// non-sign-bit name.
        /// </summary>
        AIR = unchecked((long)0x8000000000000000UL) | 0x4002L,
    }
}
