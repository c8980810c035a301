namespace PelviDor.Mobile.Presentation.Logic.Common {
    /// <summary>
    /// Normal is 0, so an unset value means a fresh start rather than a resume.
    /// </summary>
    public enum InitializeModeEnum {
        Normal = 0,
        Resume = 1,
    }
}
