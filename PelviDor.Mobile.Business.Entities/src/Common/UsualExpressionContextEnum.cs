using JalvaNex.Libraries.Utilities.Attributes;

namespace PelviDor.Mobile.Business.Entities.Common {
    /// <summary>Enumerado con las diferentes entidades que existen en el sistema</summary>
    public enum UsualExpressionContextEnum {
        /// <summary>Mensajes</summary>
        [StringValue("mensajes", "mensajes")] Messages = 0,
        /// <summary>Incidencias</summary>
        [StringValue("incidencias", "incidencia")] Incidents = 1,
        /// <summary>Entregas</summary>
        [StringValue("entrega", "entrega")] Deliveries = 2,
        /// <summary>Recogidas</summary>
        [StringValue("recogida", "recogida")] Pickings = 3,
        /// <summary>Tareas</summary>
        [StringValue("tareas", "tareas")] Tasks = 4,
        /// <summary>Pasos por plataforma</summary>
        [StringValue("PasoPLT", "PasoPLT")] PassThroughPlatform = 5,
        /// <summary>Revisar en planta</summary>
        [StringValue("RevisarPLT", "RevisarPLT")] ReviewInPlatform = 6,
        /// <summary>Retener en planta</summary>
        [StringValue("RetenerPLT", "RetenerPLT")] WithholdInPlatform = 7,
        /// <summary>Marcar entregas</summary>
        [StringValue("MarcarEnt", "MarcarEnt")] MarkDeliveries = 8,
        /// <summary>Marcar recogidas</summary>
        [StringValue("MarcarRec", "MarcarRec")] MarkPickings = 33,
        /// <summary>Marcar servicios</summary>
        [StringValue("MarcarEnv", "MarcarEnv")] MarkServices = 9,
        /// <summary>Preclasificar en planta</summary>
        [StringValue("PreclasPLT", "PreclasPLT")] PreClassifyInPlatform = 10,
        /// <summary>Entrada de vehículos</summary>
        [StringValue("EntradaVeh", "EntradaVeh")] EnterVehicles = 11,
        /// <summary>Salida de vehículos</summary>
        [StringValue("SalidaVeh", "SalidaVeh")] ExitVehicles = 12,
        /// <summary>Carga de vehículos</summary>
        [StringValue("CargaVeh", "CargaVeh")] LoadUnloadVehicles = 13,
        /// <summary>Regresión de estados</summary>
        [StringValue("RegresServ", "RegresServ")] RegressionStates = 14,
        /// <summary>Citibox</summary>
        [StringValue("Citibox", "Citibox")] Citibox = 15,
        /// <summary>Tipo de mercancía</summary>
        [StringValue("DoblajeMot", "DoblajeMot")] MerchandiseType = 16,

        // Names the other parts use for this enum: a name set to another member stands for
        // that member (the callers set and read it under both names); the rest follow on.
        ExtraRoutesServicesReasons = 17,
        AddVehicleEntryPlatform = 18,
        ManifestDelivery = 19,
        DriverOrProviderExpressionClasify = 20,
        VehicleExit = 21,
        VehicleEnter = 22,
        Vehicles_Exit = 23,
        AnomaliasEntregas = 24,
        AssignmentsFreeText = 25,
        Assignment = 26,
        PreClassifyToPlatform = 27,
        DocumentInPlatform = 28,
        SignatureCapture_Delivery = 29,
        SignatureCapture_Picking = 30,
        Internal = 31,
        Task = Tasks,
        MotivosRegresionsEstats = RegressionStates,
        NotasRecogidasServicios = 32,
    }
}
