namespace PelviDor.Mobile.Business.Entities.Operation.ServiceLists
{
    /// <summary>
    /// Date takes 1 implicitly.
    /// </summary>
    public enum ControlSearchTypeEnum
    {
        Text = 0,
        Date,

        // Names the other parts use for this enum: a name that only differs in spelling
        // from a member above stands for that member; the rest follow on.
        FreeText = 2,
    }
}
