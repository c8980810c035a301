using PelviDor.Mobile.Business.Entities.UserManagement.Profile;
using PelviDor.Mobile.Business.Entities.UserManagement;

namespace PelviDor.Mobile.Business.Entities.Sync
{
    public enum OperationTypeEnum
    {
        /// <summary>
        /// Recogida entregada en plataforma
        /// </summary>
        DeliveryServicePickedPlatform = 1,
        /// <summary>
        /// Notificación de desasignación de servicio
        /// </summary>
        ServiceUnassigned = 2,
        /// <summary>
        /// Finalizada incidencia de tarea
        /// </summary>
        TaskMessageFinalized = 3,
        /// <summary>
        /// Mensaje interno leído
        /// </summary>
        InternalMessageRead = 4,
        /// <summary>
        /// Nuevo mensaje inter
        /// </summary>
        NewInternalMessage = 5,
        /// <summary>
        /// Respuesta a mensaje interno enviada
        /// </summary>
        InternalMessageReply = 6,
        /// <summary>
        /// Recibido un SMS
        /// </summary>
        SmsMessageReceived = 7,
        /// <summary>
        /// Envío de SMS
        /// </summary>
        SmsMessageReply = 8,
        /// <summary>
        /// Tarea aceptada
        /// </summary>
        TaskMessageAccepted = 9,
        /// <summary>
        /// Asignada tarea al terminal
        /// </summary>
        TaskMessageAssigned = 10,
        /// <summary>
        /// La operación 11 (RECEPCION AUTOASIGNADA) está obsoleta. Ahora, si una entrega se asigna a uno mismo, se detalla en la operación 43 (RETENIDO). Solo se usará este código para indicar el traspaso de bulto en el punto Alvivo, pero no se utilizará (se informa desde la aplicación neomrw, no de algo una aplicación móvil)... POR TANTO, ESTE CODIGO NO SE DEBE USAR EN LA APLICACION DE TERMINALES (aplicaciones de móviles)
        /// Recepción en Punto Alvivo automáticamente asignada a mí mismo
        /// </summary>
        DeliveryServiceSelfAssigned = 11,
        /// <summary>
        /// Recogida automáticamente asignada a mí mismo
        /// </summary>
        PickingServiceSelfAssigned = 12,
        /// <summary>
        /// Servicio rechazado
        /// </summary>
        ServiceRefused = 13,
        /// <summary>
        /// Recepción en Punto Alvivo sin documentar
        /// </summary>
        NonDocumentedDelivery = 14,
        /// <summary>
        /// Recepción sin documentar eliminada. Se manda en caso de que se acabe borrando una recepción sin documentar creada.
        /// </summary>
        NonDocumentedDeliveryDeleted = 15,
        /// <summary>
        /// Recogida sin documentar
        /// </summary>
        NonDocumentedPicking = 16,
        /// <summary>
        /// Recogida sin documentar eliminada. Se manda en caso de que se acabe borrando una recogida sin documentar creada.
        /// </summary>
        NonDocumentedPickingDeleted = 17,
        /// <summary>
        /// Incidencia en recepción en punto Alvivo
        /// </summary>
        DeliveryAddIssue = 18,
        /// <summary>
        /// Incidencia en recogida
        /// </summary>
        PickingAddIssue = 19,
        /// <summary>
        /// Recepción finalizada
        /// </summary>
        DeliveryCompleted = 20,
        /// <summary>
        /// Recogida finalizada
        /// </summary>
        PickingCompleted = 21,
        /// <summary>
        /// Rechazo de Tarea
        /// </summary>
        TaskMessageRefused = 22,
        /// <summary>
        /// Retorno de envío
        /// </summary>
        ReturnPicked = 23,
        /// <summary>
        /// Confirmación recepción(Operación que indica que envía el mensaje de confirmación). NO SE USA
        /// </summary>
        DeliveryConfirmation = 24,
        /// <summary>
        /// Confirmación recogida (Operación que indica que envía el mensaje de confirmación)
        /// </summary>
        PickingConfirmation = 25,
        /// <summary>
        /// Aplicación terminal(color azul) guardada o inicializada
        /// </summary>
        ApplicationInitialized = 26,
        /// <summary>
        /// Aplicación guardada o cerrada
        /// </summary>
        ApplicationClosed = 27,
        /// <summary>
        /// Usuario logado o inicio de sesión
        /// </summary>
        SessionInitialized = 28,
        /// <summary>
        /// Sesión finalizada. (Nunca se ha utilizado este código)
        /// </summary>
        SessionEnded = 29,
        /// <summary>
        /// Error aplicación
        /// </summary>
        ApplicationError = 30,
        /// <summary>
        /// Asignar a mí mismo recepción documentada
        /// </summary>
        DocumentedDelivery = 31,
        /// <summary>
        /// Asignar a mí mismo recogida documentada
        /// </summary>
        DocumentedPicking = 32,
        /// <summary>
        /// Asignar a mí mismo la recogida automáticamente (al teclear un código de envío que no se encuentra en la BBDD)
        /// </summary>
        UnassignedPicking = 33,
        /// <summary>
        /// Cambio de teléfono o versión
        /// </summary>
        ConfigurationChanged = 34,
        /// <summary>
        /// Mensaje de tarea añadida
        /// </summary>
        TaskMessageAdded = 35,
        /// <summary>
        /// Reset de administrador
        /// </summary>
        TerminalReset = 36,
        /// <summary>
        /// Reset de login por falta conexión
        /// </summary>
        ResetDataConnection = 37,
        /// <summary>
        /// Usuario/password no existente (Nunca se ha utilizado este código)
        /// </summary>
        LoginUserNameInvalid = 38,
        /// <summary>
        /// ESN del terminal inválido o incorrecto. (Nunca se ha utilizado este código)
        /// </summary>
        InvalidESN = 39,
        /// <summary>
        /// Puesto en hora terminal
        /// </summary>
        TimeUpdated = 40,
        /// <summary>
        /// Reactivar entrega desde entregado (una entrega que se ha llegado a ENTREGAR pone a disposición la posibilidad de REACTIVARLA, es decir, pasar al estado EN PROCESO de nuevo)
        /// </summary>
        ReopenDelivery = 41,
        /// <summary>
        /// Pasado por plataforma (si no tienes PC cliente del punto, al recoger o asignar a punto, pasa por plataforma para sacar etiqueta de envío)
        /// </summary>
        PassThroughPlatform = 42,
        /// <summary>
        /// Retenido
        /// </summary>
        WithholdInPlatform = 43,
        /// <summary>
        /// Revisado
        /// </summary>
        ReviewInPlatform = 44,
        /// <summary>
        /// Asignar a Punto Alvivo
        /// </summary>
        AssignInPointCorner = 45,
        /// <summary>
        /// Retirar de Punto Alvivo
        /// </summary>
        RemoveFromPointCorner = 46,
        /// <summary>
        /// Info.Sgn. y Base de datos del punto. Lista de todos los servicios del terminal. El cliente ha mandado un mensaje ServiceInfoRequestedRequest
        /// </summary>
        ServiceInfoRequested = 47,
        /// <summary>
        /// Recogido en plataforma
        /// </summary>
        UnDocumentedPickInPlatform = 54,
        /// <summary>
        /// Nueva entrega asignada
        /// </summary>
        UnassignedDeliveryReceived = 55,
        /// <summary>
        /// Nueva recogida asignada
        /// </summary>
        UnassignedPickingReceived = 56,
        /// <summary>
        /// Recepción parcial repartida
        /// </summary>
        PartialDeliveryCompleted = 57,
        /// <summary>
        /// Intento de sincronización
        /// </summary>
        SynchronizationAttempted = 58,
        /// <summary>
        /// El cliente lee entrega, ya sea repartida o en proceso (el servidor recepción)
        /// </summary>
        DeliveryRead = 59,
        /// <summary>
        /// El cliente lee recogida que está repartida
        /// </summary>
        PickingRead = 60,
        /// <summary>
        /// Salida a plataforma
        /// </summary>
        DepartureToPlatform = 50,
        /// <summary>
        /// Llegada a plataforma
        /// </summary>
        ArrivalToPlatform = 51,
        /// <summary>
        /// Llegada de plataforma
        /// </summary>
        ArrivalFromPlatform = 52,
        /// <summary>
        /// Borrar un mensaje
        /// </summary>
        MessageDeleted = 53,
        /// <summary>
        /// Servicio reasignado
        /// </summary>
        TaskReasigned = 61,
        /// <summary>
        /// Confirmación de recogida recibida
        /// </summary>
        ConfirmedPicking = 62,
        /// <summary>
        /// Confirmación de entrega recibida
        /// </summary>
        ConfirmedDelivery = 63,
        /// <summary>
        /// Confirmación de entrega parcial recibida
        /// </summary>
        ConfirmedPartialDelivery = 64,
        /// <summary>
        /// Recibir y asignar Recepción Documentada y con Hora Prevista de Recepción
        /// </summary>
        DeliveryWithPlannedArrivalTime = 65,
        /// <summary>
        /// Recibir y asignar Recogida Documentada y con Hora Prevista de Recepción
        /// </summary>
        PickingWithPlannedArrivalTime = 66,
        /// <summary>
        /// Recibir y asignar Marcada Documentada
        /// </summary>
        MarkedService = 67,
        /// <summary>
        /// Recibir y asignar Recepción Marcada Documentada
        /// </summary>
        MarkedDelivery = 68,
        /// <summary>
        /// Recibir y asignar Marcada Documentada Recogida
        /// </summary>
        MarkedPicking = 69,
        /// <summary>
        /// Envio informacion geolocalizada del servicio de recepcion
        /// </summary>
        DeliveryGeoLocated = 70,
        /// <summary>
        /// Envio informacion geolocalizada del servicio de recogida
        /// </summary>
        PickingGeoLocated = 71,
        /// <summary>
        /// Servicios Pre-Clasificados en plataforma
        /// </summary>
        ServicePreClassifiedInPlatform = 72,
        /// <summary>
        /// Vehículo entra en plataforma
        /// </summary>
        VehicleEntersPlatform = 73,
        /// <summary>
        /// Vehículo sale de plataforma
        /// </summary>
        VehicleExitsPlatform = 74,
        /// <summary>
        /// Vehículo extra añadido
        /// </summary>
        VehicleExtraAdded = 75,
        /// <summary>
        /// Servicio cargado en vehículo principal en plataforma
        /// </summary>
        ServiceLoadedInVehicleInPlatform = 76,
        /// <summary>
        /// Servicio descargado de vehículo principal en plataforma
        /// </summary>
        ServiceUnloadedFromVehicleInPlatform = 77,
        /// <summary>
        /// Servicio cargado en vehículo extra en plataforma
        /// </summary>
        ServiceLoadedInExtraVehicleInPlatform = 78,
        /// <summary>
        /// Servicio descargado de vehículo extra en plataforma
        /// </summary>
        ServiceUnloadedFromExtraVehicleInPlatform = 79,
        /// <summary>
        /// Recepción documentada y repartida en zona de reparto
        /// </summary>
        DeliveryNearLocation = 80,
        /// <summary>
        /// Recogida documentada repartida en zona de recogida
        /// </summary>
        PickingNearLocation = 81,
        /// <summary>
        /// Recibir y asignar recepción documentada de manifiesto
        /// </summary>
        ManifestDelivery = 83,
        /// <summary>
        /// Informa al smartphone que el servicio ha pasado por la plataforma
        /// </summary>
        PlatformPickingDistribution = 84,
        /// <summary>
        /// Informa al smartphone que el servicio sin documentar ha pasado por la plataforma
        /// </summary>
        PlatformPickingDistributionNoDocumented = 85,
        /// <summary>
        /// Informar que comienza el reparto de una entrega documentada
        /// </summary>
        DeliveryDistribution = 86,
        /// <summary>
        /// Informar que comienza el reparto de una entrega no documentada
        /// </summary>
        DeliveryDistributionNoDocumented = 87,        
        /// <summary>
        /// Planificación de la Ruta Local
        /// </summary>
        PlannedLocalRoute = 88,
        /// <summary>
        /// Alta de Vehículo Franquicia
        /// </summary>
        AddFranchiseVehicle = 89, 
        /// <summary>
        /// Members 91–95 have explicit numbers but no summary. They directly follow 90, which is
        /// declared at the end of the enum, so 91 is the first number after MarkTransit.
        /// </summary>
        RegresionStates = 91,
        StopCompleted = 92,
        AssignedPickingInPointCorner = 93,
        AssignedNonDocumentedPickingInPointCorner = 94,
        AssignedNonDocumentedDeliveryInPointCorner = 95,
        /// <summary>
        /// Solicitar captura de información del servicio
        /// </summary>
        RequestedCapture = 96,
        /// <summary>
        /// Entregar envío en CITIBOX en plataforma
        /// </summary>
        ServiceCitibox = 97,
        /// <summary>
        /// Informar a PuntoCorner que la recogida asignada en PC, ha sido cancelada por movimiento a otro punto PuntoCorner
        /// </summary>
        PickingRemovedInPointCorner = 98,
        /// <summary>
        /// Informar a PuntoCorner que se ha recogido envio con destino a punto PuntoCorner
        /// </summary>
        PickingReceivedInFQFromPointCorner = 99,
        /// <summary>
        /// Entrega marcada como DEST PUNTO. Para gestion de paquetes creados en PuntoCorner rutas Express
        /// </summary>
        DeliveryForPointCornerDestination = 100,
        /// <summary>
        /// Informar a PuntoCorner que el repartidor deja la entrega en PuntoCorner.
        /// </summary>
        DeliveryDepositInPointCorner = 101,
        /// <summary>
        /// Informar a PuntoCorner que el repartidor recibe en su punto la entrega de otro punto (entrega parcial)
        /// </summary>
        DeliveryReceivedInFQFromPointCorner = 102,
        ///<summary>
        /// Sólo se envia desde versiones anteriores a la 2.68.
        /// Marcada transito
        ///</summary>
        MarkTransit = 90,

        // Names the other parts use for this enum: a name set to another member stands for
        // that member (the callers set and read it under both names); the rest follow on.
        RetryCitiboxService = 103,
        G3NotificationResponse = 104,
        geolocalizacion_entrega = 105,
        geolocalizacion_recogida = 106,
        AddExtraRoute = 107,
        P89_ADD_VEHICLE_PLAT = 108,
        AppInitialized = 109,
        VehicleExit = 110,
        VehicleEntry = 111,
        MobileOperationVehicleExitsPlatform = 112,
        ReopenedServiceDeleted = 113,
        ServiceLinkedToPointInCorner = 114,
        ServiceNonDocumentedInPointCorner = 115,
        ServiceInPointCorner = 116,
        AddNonDocumentedDeliverySelfAssigned = 117,
        AddDeliverySelfAssigned = 118,
        NonDocumentedDeletion = 119,
        CONFIRMATION = 120,
        PICKDISTPOINTCORNERDESTINATION = 121,
        PICKDISTPOINTCORNERDEPOSIT = 122,
        MARKEDOFDELIVERIES = 123,
        NONDOCUMENTEDPICKUP = 124,
        POSTNONDOCUMENTED = 125,
        POSTACQUISITIONINCDELIVERY = 126,
        PICKUP = 127,
        PickInPlatformNonDocumented = 128,
        PickInPlatform = 129,
        DeliveryDistributionNoFoundInPickup = 130,
        DeliveryAssignment = 131,
        DeliveryFromDeliveryPointCorner = 132,
        ArrivalFromPointCornerOrigin = 133,
        PickingToPlatform = 134,
        PickingToPlatformFromPointCornerNonDocumented = 135,
        PickingToPlatformFromPointCorner = 136,
        OperationConfirmPicking = 137,
        OperationPickingInPointCorner = OperationConfirmPicking,
        OperationDepartureToPlatform = 139,
        PickingSelfAssigned = 140,
        RemovePickingFromPointCornerOperation = 141,
        PickingsMarchandise = 142,
        RegressionsEstats = 143,
        LoadVehicle = 144,
        LoadVehicleManualLicensePlateInput = 145,
        PreClassifyToPlatform = 146,
        Assignment_ReviewInPlatform = 147,
        Lectura_rechazada = 148,
        Matricula_de_cami_n___DESCARGA = 149,
        Matricula_de_cami_n_Manual___DESCARGA = 150,
        Retenci_n_en_planta = 151,
        OperationApplicationClose = 152,
        MobileConfigurationChanged = 153,
        PickupConfirmation = PickingConfirmation,
        SortationArrivalFromPlatform = 155,
        OrderedDistributionDelivery = 156,
        UnorderedDistributionDelivery = 157,
        AssignService = 158,
        DocumentPicking = 159,
        CompleteDeliveryService = 160,
        CompletePickingService = 161,
        CompleteCollectionOrder = 162,
        ReturnedInPlatformDelivery = 163,
        ReturnedInPlatformPicking = 164,
        PassThroughPlatformPicking = 165,
        PlatformPickingDistributionWSPURenumber = 166,
        PlatformPickingDistributionNoDocumentedWSPU = 167,
        WSFinalizarServicio = 168,
        WSFinalizarServiceAlternativePointWithSignature = 169,
        WSFinalizarServiceAlternativePointWithoutSignature = 170,
        WSFinalizarServicePostDelivery = 171,
        ReturnPickupState = 172,
        CityboxNearPointRequest = 173,
        NearPointRequest = 174,
        WSServicioLeido = 175,
        WSDatosRecogidoLeidos = 176,
        ServiceReopenDelivery = 177,
        ServicePickInPlatformResult = 178,
        ServiceInPlatform = 179,
        ServiceAssignedDelivery = 180,
        ServiceAssignedPicking = 181,
        AddDeliveryNotDocumentedResult = 182,
        AddServiceNotDocumentedOperation = 183,
        DeleteDeliveryNotDocumentedOperation = 184,
        DeleteServiceNotDocumentedOperation = 185,
        DeliveryRetire = 186,
        ServiceCancel = 187,
        ServiceReturnCollection = 188,
        AddIssue = 189,
        AddIssueWithAttachments = 190,
        ExitTransitPlatform = 191,
        EntryPointCorner = 192,
        EntryTransitPlatform = 193,
        DefineDeliveryDocumented = 194,
        DefinePickingDocumented = 195,
        AddUnassignedDeliveryResult = 196,
        AddUnassignedPickingResult = 197,
        DeliveryCancelled = 198,
        CancelDelivery = 199,
        ReturnFromCustomer = 200,
        MarkDelivery = 201,
        MarkPicking = 202,
        MobileCall = 203,
        MobileCallAuto = 204,
        PreClassifyService = 205,
        MarkService = 206,
        ProvideServiceInformation = 207,
        VehicleEnters = 208,
        VehicleExits = 209,
        VehicleExtra = 210,
        NearbyMobileDelivery = 211,
        NearbyMobilePicking = 212,
        WarehouseVehicleLoadFirst = 213,
        WarehouseVehicleLoadOthers = 214,
        WarehouseVehicleUnloadFirst = 215,
        WarehouseVehicleUnloadOthers = 216,
        GpsInService = 217,
        GpsOutOfService = 218,
        VehicleDeliveryAll = 219,
        VehicleDeliverySome = 220,
        VehicleDeliveryNoDoc = 221,
        VehiclePickingAll = 222,
        VehiclePickingSome = 223,
        PlannedRoute = 224,
        PlannedDeliveryArrivalTime = 225,
        PlannedPickingArrivalTime = 226,
        ArrivalToPlatformDelivery = 227,
        ArrivalToPlatformPicking = 228,
        ArrivalFromPlatformAll = 229,
        OpenServiceDelivery = 230,
        OpenServicePicking = 231,
        FilterServiceAlert = 232,
        FilterServiceNotDocumented = 233,
        SendMessageToWarehouse = 234,
        NewMessageFromDepositReply = 235,
        DepositMessageAdd = 236,
        DepositPickingResult = 237,
        DepositPlatformResult = 238,
        DepositDeliveryResult = 239,
        DepositDeliveryUserResult = 240,
        DepositPickingUserResult = 241,
        DepositCancelServiceEverywhere = DeliveryConfirmation,
        DepositCancelServiceOnboard = PickingConfirmation,
        WarehouseMessageAdd = 244,
        NewMessageFromWarehouseReply = 245,
        VehicleRegressed = 246,
        StopCompeted = 247,
        ServiceRequestRead = 248,
        EntryServiceField = 249,
        EntryServiceFieldFirst = 250,
        DepositDeliveryInOperationResult = 251,
        DepositPickingInOperationResult = 252,
        DepositDeliveryInVacationsResult = 253,
        DepositPickingInVacationsResult = 254,
        DepositPickingForcedResult = 255,
        DepositDeliveryForcedResult = 256,
        DepositDeliveryPointCornerResult = 257,
        DepositPickingPointCornerResult = 258,
        ManualMarkTransit = 259,
        CitiboxNotificationPicking = 260,
        DeliveryServiceOutside = 261,
        DeliveryServiceRead = 262,
        PickingServiceRead = 263,
        MobileOperationServiceUnassigned = 264,
        MobileOperationDeliveryUnassigned = 265,
        FinalizedMobileOperationPartialDeliveryExpress = 266,
        FinalizedMobileOperationDeliveryExpress = 267,
        FinalizedMobileOperationPartialDelivery = 268,
        FinalizedMobileOperationDelivery = 269,
        Manifest = 270,
        FinishVolume = 271,
        FinishSeviceAndAffectedVolumes = 272,
        DeliveryWithIssue = 273,
        DeliveryStandard = 274,
        Picking = 275,
        UnassignDelivery = 276,
        UnassignPicking = 277,
        PlannedRouteTruncated_CourierStopCompleted = 278,
        PlannedRoute_FinalResult = 279,
        MobileOperationUnassignedPicking = 280,
        MobileOperationDocumentedDelivery = 281,
        MobileOperationUnassignedDeliveryReceived = 282,
        MobileOperationDocumentedPicking = 283,
        MobileOperationUnassignedPickingReceived = 284,
        MobileOperationFinalizeServiceV2 = 285,
        MobileOperationFinalizeIssue = DeliveryAddIssue,
        MobileOperationFinalizeIssuePicking = PickingAddIssue,
        DeliveryMobileServiceGeolocated = 288,
        PickupMobileServiceGeolocated = 289,
        MOBILE_OPERATION_INVALID_ESN = 290,
        DeliveryCallInitiatedFromSourceList = 291,
        PickingCallInitiatedFromSourceList = 292,
        ServInfo = 293,
        AS400 = 294,
        ServiceDelivery = FinalizedMobileOperationDelivery,
        ServicePicking = FinishSeviceAndAffectedVolumes,
        ServiceException = DeliveryAddIssue,
        ServiceExpedition = 298,
        InternationalTracking = 299,
        LoginUsernameInvalid = LoginUserNameInvalid,
    }
}
