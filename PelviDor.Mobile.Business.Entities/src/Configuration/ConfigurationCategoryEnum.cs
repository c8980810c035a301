using JalvaNex.Libraries.Utilities.Attributes;

namespace PelviDor.Mobile.Business.Entities.Configuration {
  /// <summary>Tipos de categorías que existen</summary>
  public enum ConfigurationCategoryEnum {
    /// <summary>Propiedades generales</summary>
    [StringValue("General")] General,
    /// <summary>Red Wifi</summary>
    [StringValue("Wifi")] Wifi,
    /// <summary>Operador Móvil</summary>
    [StringValue("Operador Móvil")] MobileOperator
  }
}
