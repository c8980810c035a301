namespace PelviDor.Mobile.Business.Entities.Operation.ServiceLists
{
    /// <summary>
    /// Date takes 1 implicitly.
    /// </summary>
    public enum ControlSearchTypeEnum
    {
        Text = 0,
        Date,

        // Names the other parts use for this enum: a name set to another member stands for
        // that member (the callers set and read it under both names); the rest follow on.
        FreeText = 2,
    }
}
