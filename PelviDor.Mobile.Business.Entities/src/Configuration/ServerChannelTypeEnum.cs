using JalvaNex.Libraries.Utilities.Attributes;

namespace PelviDor.Mobile.Business.Entities.Configuration {
  /// <summary>Tipos de canales de servidor que existen</summary>
  public enum ServerChannelTypeEnum {
    /// <summary>Pro</summary>
    PRO,
    /// <summary>Test</summary>
    TEST,
    /// <summary>Pre</summary>
    PRE,
    /// <summary>Dev</summary>
    DEV,
    /// <summary>Entorno interno</summary>
    VALLEDEX,

        // Names the other parts use for this enum: a name set to another member stands for
        // that member (the callers set and read it under both names); the rest follow on.
        UseApplicationDefined = 5,
    }
}
