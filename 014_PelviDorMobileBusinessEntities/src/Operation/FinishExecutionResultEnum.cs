using System;

namespace PelviDor.Mobile.Business.Entities.Operation
{
    /// <summary>
    /// Members are single bits, so one result can carry several outcomes together. For example,
    /// Finished plus ErrorSavingPhotoDefaultPath is 4 + 32 = 36.
    /// </summary>
    [Flags]
    public enum FinishExecutionResultEnum
    {
        Cancel = 1,
        ConfirmationNeeded = 2,
        Finished = 4,
        ErrorSavingSignatureDefaultPath = 8,
        ErrorSavingSignatureAlternativePath = 16,
        ErrorSavingPhotoDefaultPath = 32,
        ErrorSavingPhotoAlternativePath = 64,
        ErrorSavingDocumentDefaultPath = 128,
        ErrorSavingDocumentAlternativePath = 256,
        ErrorMissingPhotoFiles = 512
    }
}
