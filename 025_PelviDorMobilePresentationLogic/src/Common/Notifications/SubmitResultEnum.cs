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
        // rest are values of their own.
        BasicExecutionData,
        CheckPendingServicesGoBack,
        CitiboxAssign = Citibox,
        CloseIvoBeforeBack,
        Completed = Concluded,
        Confirmation = ProcessUnconfirmedServices,
        DigitalizeDocument,
        ErrorMissingPhotoFiles,
        ExecutionPostCheckList = PostCheckList,
        Failed,
        GoBackToOk,
        GoToPayments = ProcessPayment,
        GoToPhotos,
        GotoPreCheckList = PreCheckList,
        InvalidData,
        KO,
        MissingFiles,
        MissingPhotoFiles,
        MissingValorizations,
        NotAllowed,
        NothingToSubmit,
        OkDataProcessed,
        PaymentOrderConfirm,
        Photo = DigitalizeDocument,
        RequireSignature,
        ReturnPicking = ProcessRelatedPickings,
        SubmitErrorMissingFiles,
        SubmitErrorWithNoMessage,
        SubmitSuccess,
        SubmitSuccess_ItemFinalized_LinkedAcceptShipment,
        SubmitSuccess_PostCheckListRequired,
        Success,
        SuccessWithMissingServices,
        Successful
    }
}
