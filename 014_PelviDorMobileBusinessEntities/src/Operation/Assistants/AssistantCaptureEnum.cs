namespace PelviDor.Mobile.Business.Entities.Operation.Assistants
{
    /// <summary>
    /// Values start at 0, so each value is the capture number minus one.
    /// </summary>
    public enum AssistantCaptureEnum
    {
        Capture1 = 0,
        Capture2 = 1,
        Capture3 = 2,
    }
}
