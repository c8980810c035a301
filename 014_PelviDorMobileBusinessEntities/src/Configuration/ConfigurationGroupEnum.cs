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
    MainMenu
  }
}
