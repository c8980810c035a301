namespace PelviDor.Mobile.Business.Entities.Operation.ServiceLists
{
    /// <summary>
    /// One icon-and-text entry of extra information for a service.
    /// </summary>
    public class AditionalInfo
    {
        /// <summary>
        /// Icon name
        /// </summary>
        public string IconName { get; set; }

        /// <summary>
        /// Text preview of the additional info
        /// </summary>
        public string Info { get; set; }
    }
}
