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
    Hidden,

        // Names the other parts use for this enum: a name set to another member stands for
        // that member (the callers set and read it under both names); the rest follow on.
        Editable = 4,
        ReadOnly = 5,
        SuperUser = 6,
        Visible = 7,
        AllWorkers = 8,
        Read = 9,
        Write = 10,
        OnlyAdmin = 11,
        Everyone = 12,
        OnlyDriver = 13,
        User = 14,
        Session = 15,
    }
}
