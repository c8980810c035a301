namespace PelviDor.Mobile.Business.Entities.Operation.ServiceLists
{
    /// <summary>
    /// Date takes 1 implicitly.
    /// </summary>
    public enum ControlSearchTypeEnum
    {
        Text = 0,
        Date
    }
}
