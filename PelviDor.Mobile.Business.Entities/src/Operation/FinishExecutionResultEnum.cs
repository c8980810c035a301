/*
 * Bit flags reporting how finishing an execution ended, on a long base so values beyond 32 bits
 * fit. Callers can OR several results together, for example Finished|ErrorSavingPhotoDefaultPath =
 * 4|32 = 36, and test each one with HasFlag or a mask.
 */
using System;

namespace PelviDor.Mobile.Business.Entities.Operation
{
    [Flags]
    public enum FinishExecutionResultEnum : long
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
        ErrorMissingPhotoFiles = 512,

        // Names the other parts use for this enum: a name set to another member stands for
        // that member (the callers set and read it under both names); the rest follow on.
        OkDataProcessed = 0x400,
        /// <summary>
        /// None is a set bit (0x800), not zero, so a value of 0 matches no named member.
        /// </summary>
        None = 0x800,
        WrongPaymentMethod = 0x1000,
        ServiceInError = 0x2000,
        Acepted = 0x4000,
        Error = 0x8000,
        /// <summary>
        /// RequestConfirmation and DependentServicePendingConfirm reuse bit 2, so HasFlag on either
        /// one also matches ConfirmationNeeded.
        /// </summary>
        RequestConfirmation = ConfirmationNeeded,
        FinishingOperation = 0x20000,
        Busy = 0x40000,
        MissingPhotoFile = 0x80000,
        /// <summary>
        /// Ok is the Finished bit, and Completed and MissingImageFiles below likewise reuse
        /// existing bits.
        /// </summary>
        Ok = Finished,
        DependentServicePendingConfirm = ConfirmationNeeded,
        FinishedWithAllServicesSigned = 0x400000,
        FinishedWithAllServicesPhoto = 0x800000,
        FinishedWithAllDeliveriesSigned = 0x1000000,
        FinishedWithAllDeliveriesPhoto = 0x2000000,
        FinishedWithSomeDeliveriesNotDone = 0x4000000,
        DiskFull = 0x8000000,
        SignatureSaveWarning = 0x10000000,
        SignatureSaveError = 0x20000000,
        PhotoSaveWarning = 0x40000000,
        /// <summary>
        /// From here the values exceed the int range, which the long base type allows.
        /// </summary>
        PhotoSaveError = 0x80000000L,
        DocumentSaveWarning = 0x100000000L,
        DocumentSaveError = 0x200000000L,
        MissingImageFiles = ErrorMissingPhotoFiles,
        Completed = OkDataProcessed,
        ImageSaveError = 0x1000000000L,
    }
}
