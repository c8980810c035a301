using JalvaNex.Libraries.Utilities.Attributes;

namespace PelviDor.Mobile.Business.Entities.Configuration {
  /// <summary>Tipos de accesibilidad que existen</summary>
  public enum ConfigurationAccessibilityEnum {
    /// <summary>Todos los usuarios</summary>
    AllUsers,
    /// <summary>Solo el usuario logado</summary>
    LoggedUser,
    /// <summary>Solo el usuario sin logar</summary>
    UnLoggedUser,
    /// <summary>Oculto</summary>
    Hidden
  }
}
