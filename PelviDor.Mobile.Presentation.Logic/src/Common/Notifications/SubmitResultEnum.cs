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
        // Results the screens read under other names: a name set to a member above is that result
        // (the presentation publishes it under the first name, the screen reads the second); the
        // rest are values of their own, numbered on so that none falls on a member above.
        BasicExecutionData = 14,
        CheckPendingServicesGoBack = 15,
        CitiboxAssign = Citibox,
        CloseIvoBeforeBack = IncidentWithSignature,
        Completed = Concluded,
        Confirmation = ProcessUnconfirmedServices,
        DigitalizeDocument = 17,
        ErrorMissingPhotoFiles = 18,
        ExecutionPostCheckList = PostCheckList,
        Failed = 19,
        GoBackToOk = 20,
        GoToPayments = ProcessPayment,
        GoToPhotos = 21,
        GotoPreCheckList = PreCheckList,
        InvalidData = 22,
        KO = 23,
        MissingFiles = ErrorMissingFiles,
        MissingPhotoFiles = 24,
        MissingValorizations = ProcessConfirmedServices,
        NotAllowed = 26,
        NothingToSubmit = Concluded,
        OkDataProcessed = Concluded,
        PaymentOrderConfirm = 28,
        Photo = DigitalizeDocument,
        RequireSignature = ProcessUnconfirmedServices,
        ReturnPicking = ProcessRelatedPickings,
        SubmitErrorMissingFiles = ErrorMissingFiles,
        SubmitErrorWithNoMessage = Error,
        SubmitSuccess = Concluded,
        SubmitSuccess_ItemFinalized_LinkedAcceptShipment = 29,
        SubmitSuccess_PostCheckListRequired = PostCheckList,
        Success = Concluded,
        SuccessWithMissingServices = ProcessConfirmedServices,
        Successful = 31
    }
}
