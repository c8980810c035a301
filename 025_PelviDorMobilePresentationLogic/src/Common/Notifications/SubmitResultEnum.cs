namespace PelviDor.Mobile.Presentation.Logic.Common.Notifications {
    /// <summary>
    /// Error is 0, so a default result reads as an error; the other members are numbered implicitly
    /// by position.
    /// </summary>
    public enum SubmitResultEnum {
        Error = 0,
        Cancelled,
        Concluded,
        ProcessUnconfirmedServices,
        ProcessRelatedPickings,
        KeepDetailsSelected,
        CaptureDocumentPhotos,
        ProcessPayment,
        PreCheckList,
        PostCheckList,
        ProcessConfirmedServices,
        ErrorMissingFiles,
        IncidentWithSignature,
        Citibox,
    }
}
