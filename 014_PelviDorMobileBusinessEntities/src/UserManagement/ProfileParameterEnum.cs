using JalvaNex.Libraries.Utilities.Attributes;

namespace PelviDor.Mobile.Business.Entities.UserManagement
{
    /// <summary>
    /// Unknown = 0 and the following members are numbered implicitly, which makes AllowETA 47. The
    /// value 48 has no member.
    /// </summary>
    public enum ProfileParameterEnum
    {
        Unknown,
        AllowServicesInformation,
        AllowAssignPickings, //Recogidas
        AllowPickingIncidents,
        AllowFinalizePickings,
        AllowDepartureToPlatform,
        AllowArrivalToPlatform,
        AllowStepByPlatform, //No puedo tramitar en plataforma, solo entregar
        AllowReviewInPlatform, //Para los op que no tienen manifiesto, y se debe tramitar
        AllowWithholdInPlatform,
        AllowCorrectDestinationFranchise, //Para cambiar de isla la franquicia
        AllowPickInPlatform,
        AllowArrivalFromPlatform,
        AllowAssignDeliveries, //Recepciones
        AllowAssignInPointCorner,
        AllowRemoveFromPointCorner,
        AllowReopenDeliveries,
        AllowDeliveryIncidents,
        AllowFinalizeDeliveries,
        AllowTasks,
        AllowInternalMessages,
        AllowSmsMessages,
        AllowDailyStatistics,
        AllowOperationsHistory,
        AllowAlvivoPointAccess,
        AllowCalls,
        AllowLoggoff,
        AllowConfiguration,
        AllowMultimedia,
        AllowReset,
        AllowDim,
        AllowPendingPickings,
        AllowViewPickingsLate,
        AllowPendingDeliveries,
        AllowViewDeliveriesLate,
        AllowPendingTasks,
        AllowViewTasksLate,
        AllowPendingServices,
        AllowViewNewMessages,
        AllowNewSms,
        IncidenceTypesAllowed,
        AllowAssignedDeliveriesList,
        AllowAssignedPickingsList,
        AllowForceSync,
        AllowConfirmPickings,
        AllowConfirmDeliveries,
        AllowViewServicesLate,
        AllowETA,

        /// <summary>
        /// Forces 49, so the members after this one continue 50, 51, and DefaultFrequentMenuOptions
        /// is 52. Inserting a member above AllowETA would push AllowETA to 48; inserting two would
        /// collide with 49.
        /// </summary>
        AllowMarkServices = 49,
        AllowMarkPickings,
        AllowMarkDeliveries,

        //Numerico que indica las opciones del men frecuente
        DefaultFrequentMenuOptions,
        /// <summary>
        /// Continues from 52, so this member is 53 and the run through
        /// AllowViewDepositedInFQDeliveriesList ends at 77.
        /// </summary>
        PickingOperationTypesAllowed,
        DeliveryOperationTypesAllowed,
        AllowPreClassifyInPlatform,
        PreClassifyFranchiseServicesToDownload,
        AllowVehicleEntryInPlatform,
        AllowVehicleExitFromPlatform,
        AllowVehicleLoadInPlatform,
        AllowVehicleUnloadInPlatform,
        AllowVehicleNewRoute,
        AllowViewMapServices,
        AllowViewFixAddresses,
        AllowAutoFixAddresses,
        AllowPendingConfirmations,
        AllowDeliveryWithManifest,          //Asignar y recibir recepciones de manifiesto
        AllowPickAndAssignDeliveries,       //Recoger y asignar recepción de manifiesto
        AllowReceiveAndAssignDeliveries,    //Recibir y asignar recepción de método de pago distinto de franquicia
        AllowViewMapUsers,
        AllowLocalRoutePlanning,            //Consultar y planificar ruta local
        PickingAnomaliesAllowed,
        DeliveryAnomaliesAllowed,
        PickingStatesAllowed,
        DeliveryStatesAllowed,
        AllowRegresionServices,
        RegresionServicesStatesAllowed,
        AllowViewDepositedInFQDeliveriesList,  //Mostrar en el listado de entregas del repartidor los servicios depositados en franquicia por compañero

        /// <summary>
        /// Implicit numbering continues across the blank line, so this member is 78 and the block
        /// ends at 83.
        /// </summary>
        AllowDepartureToPointCornerDeliveries,
        AllowDepositDeliveriesInPointCorner,
        AllowArrivalFromPointCornerDeliveries,
        AllowAssignPickingsInPointCorner,
        AllowRemovePickingsFromPointCorner,
        AllowArrivalFromPointCornerPickings,

        /// <summary>
        /// This member is 84, so AllowViewAboutApp is 94. Any member added at the end takes 95
        /// onward, and any member inserted earlier shifts everything after it.
        /// </summary>
        AllowCaptureByNotification,
        DeliveryFinalizePointStatesAllowed,
        PickingFinalizePointStatesAllowed,
        AllowViewDepositedInPCDeliveriesList,
        AllowViewAssignedInPCPickingsList,
        AllowMarkTransit,
        TransitStatesAllowed,
        TransitStateForAffectedServices,
        CitiboxDeliveryAnomaliesAllowed,
        AllowViewFixGeolocatedAddresses,
        AllowViewAboutApp,
    }
}
