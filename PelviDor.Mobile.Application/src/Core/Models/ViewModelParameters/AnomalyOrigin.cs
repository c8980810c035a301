namespace PelviDor.Mobile.Application.Core.Models.ViewModelParameters
{
    /// <summary>
    /// An enumeration specifing the possible origins of an <see cref="AnomalyExecutionViewModelParameter"/>
    /// </summary>
    public enum AnomalyOrigin
    {
        /// <summary>
        /// <see cref="AnomalyExecutionViewModelParameter"/> origin when the viewmodel was called from an anomaly in the check list
        /// </summary>
        CheckList,

        /// <summary>
        /// <see cref="AnomalyExecutionViewModelParameter"/> origin when the viewmodel was called from an anomaly in the selection anomaly list
        /// </summary>
        AnomalySelection,

        /// <summary>
        /// <see cref="AnomalyExecutionViewModelParameter"/> origin when the viewmodel was called from the mark services list
        /// </summary>
        MarkServices,

        /// <summary>
        /// <see cref="AnomalyExecutionViewModelParameter"/> origin when the viewmodel was called from the courier service 
        /// </summary>
        CourierService
    }
}
