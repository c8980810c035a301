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

        // Names the other parts use for this enum: each stands for the member of who sees the
        // setting (015's settings set it under these names; 015's configuration listing reads
        // User for the signed-in driver's settings and Session for the ones before login, where
        // 012's configuration screen takes the server channel as the first).
        User = LoggedUser,
        Session = UnLoggedUser,
        OnlyDriver = LoggedUser,
        AllWorkers = LoggedUser,
        Visible = LoggedUser,
        Read = LoggedUser,
        Write = LoggedUser,
        Editable = LoggedUser,
        SuperUser = LoggedUser,
        ReadOnly = Hidden,
        OnlyAdmin = UnLoggedUser,
        Everyone = AllUsers,
    }
}
