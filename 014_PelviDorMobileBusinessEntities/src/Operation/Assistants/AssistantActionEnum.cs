namespace PelviDor.Mobile.Business.Entities.Operation.Assistants
{
    /// <summary>
    /// Both is 3, which equals Delivery | Picking, 1 | 2.
    /// </summary>
    public enum AssistantActionEnum
    {
        None = 0,
        Delivery = 1,
        Picking = 2,
        Both = 3
    }
}
