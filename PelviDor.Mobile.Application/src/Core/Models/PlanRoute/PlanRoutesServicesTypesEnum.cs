namespace PelviDor.Mobile.Application.Core.Models.PlanRoute
{
    /// <summary>
    /// <see cref="PlanRoutesServicesTypesEnum"/> defines the different kind of plan routes search.
    /// </summary>
    public enum PlanRoutesServicesTypesEnum
    {       
        /// <summary>
        /// Select services
        /// </summary>
        SelectServices,

        /// <summary>
        /// Selection of services
        /// </summary>
        DeliveriesAndPickings,

        /// <summary>
        /// Selection of deliveries services
        /// </summary>
        Deliveries,

        /// <summary>
        /// Selection of pickings services
        /// </summary>
        Pickings
    }
}
