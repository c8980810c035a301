namespace PelviDor.Mobile.Business.Entities.Configuration {
  /// <summary>Tipos de grupos que existen</summary>
  public enum ConfigurationGroupEnum {
    /// <summary>Ninguno</summary>
    None,
    /// <summary>Servicios</summary>
    Services,
    /// <summary>Planificación de ruta</summary>
    PlanRoute,
    /// <summary>Vehículos</summary>
    Vehicles,
    /// <summary>Tareas</summary>
    Tasks,
    /// <summary>Lecturas de códigos de barras</summary>
    BarcodeReads,
    /// <summary>Menú principal</summary>
    MainMenu,

        // Names the other parts use for this enum: a name set to another member stands for
        // that member (the callers set and read it under both names); the rest follow on.
        NotSet = 7,
        DeliveryGroup = 8,
        MiscGroup = 9,
        Scanner = 10,
        Configuration = 11,
        Barcode = 12,
        GroundDelivery = 13,
        PlannedRoutes = 14,
        Movil = 15,
        Global = 16,
        TravelTime = 17,
        FastScan = 18,
        Restricted = 19,
        Setup = 20,
        Personal = 21,
        Driving = 22,
        VibrateWaring = 23,
        ApplicationParameters = 24,
    }
}
