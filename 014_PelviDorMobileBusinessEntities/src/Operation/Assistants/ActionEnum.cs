namespace PelviDor.Mobile.Business.Entities.Operation.Assistants
{
    // To iterate over it
    public enum ActionEnum
    {
        /// <summary>
        /// Holds only the two single actions, with no None or Both, so it can be iterated.
        /// </summary>
        Delivery = 1,
        Picking = 2
    }
}
