namespace PelviDor.Mobile.Business.Entities.Common {
    /// <summary>Enumerado con los tipos de vibraciones existentes</summary>
    public enum VibrationTypeEnum {
        /// <summary>Vibración</summary>
        Vibrate,
        /// <summary>Sin vibración</summary>
        NoVibration,

        // Names the other parts use for this enum: a name set to another member stands for
        // that member (the callers set and read it under both names); the rest follow on.
        Vibration = 2,
        OnlyAlertsWithNotification = 3,
        DontVibrate = 4,
    }
}
