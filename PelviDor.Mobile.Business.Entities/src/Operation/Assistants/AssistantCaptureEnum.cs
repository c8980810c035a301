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

        // Names the other parts use for this enum: a name set to another member stands for
        // that member (the callers set and read it under both names); the rest follow on.
        IncomingPackage = Capture1,
        Delivery = Capture2,
        Picking = Capture3,
        Header = 6,
        SecondaryLabel = 7,
        Slipper = 8,
    }
}
