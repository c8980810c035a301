namespace PelviDor.Mobile.Presentation.Logic.Common {
    /// <summary>
    /// Normal is 0, so an unset value means a fresh start rather than a resume.
    /// </summary>
    public enum InitializeModeEnum {
        Normal = 0,
        Resume = 1,
        // Names the screens use: Default is Normal; the rest are modes of their own.
        Default = Normal,
        First = 2,
        FirstExecutionByRestart,
        ForceManual,
        Insert,
        Reload,
        Reset,
        ShowFingerprintOnStartContent,
        StandAlone,
        View,
    }
}
