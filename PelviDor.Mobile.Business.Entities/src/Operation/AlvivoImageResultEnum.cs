namespace PelviDor.Mobile.Business.Entities.Operation
{
    /// <summary>
    /// Success is 0 and every failure is negative.
    /// </summary>
    public enum AlvivoImageResultEnum
    {
        Success = 0,
        ErrorLoadingBaseImage = -1,
        ErrorLoadingWatermarkImage = -2,
        ErrorGeneratingImage = -3,

        // Names the other parts use for this enum: a name set to another member stands for
        // that member (the callers set and read it under both names); the rest follow on.
        FileSaveError = 1,
        Ok = 2,
    }
}
