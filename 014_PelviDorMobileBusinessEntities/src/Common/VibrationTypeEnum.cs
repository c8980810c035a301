namespace PelviDor.Mobile.Business.Entities.Common {
    /// <summary>Enumerado con los tipos de vibraciones existentes</summary>
    public enum VibrationTypeEnum {
        /// <summary>Vibración</summary>
        Vibrate,
        /// <summary>Sin vibración</summary>
        NoVibration
    }
}
