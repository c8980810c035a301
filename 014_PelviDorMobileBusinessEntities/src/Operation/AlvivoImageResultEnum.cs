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
        ErrorGeneratingImage = -3
    }
}
