using PelviDor.Mobile.Application.Core.ViewModels.Anomalies.Execution;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace PelviDor.Mobile.Application.Core.Services.ALVIVODetailItems
{
    /// <summary>
    /// Dedicated service class in charge of creating Anomalies detailitems
    /// </summary>
    public interface IMRWDetailItemsFactory
    {
        /// <summary>
        /// Creates a incidence detail item list depending forf an asynchronous configuration file
        /// </summary>
        /// <param name="parameterInfo">String in json format where all the types,parameters and observations are specified</param>
        /// <param name="culture">The culture information</param>
        /// <param name="initialObservations">Observations that came before</param>
        /// <param name="initialObservationsParameterId">The Id parameter of the observation</param>
        /// <param name="OnSetValue">An action specifing what to do when a value relevant to the packages changes</param>
        /// <param name="anomalyExecution">The anomaly execution being execuded</param>
        /// <returns>A task containing a <see cref="List{T}"/> of <see cref="ALVIVODetailItem"/> with all the detail items detail item</returns>
        Task<(List<ALVIVODetailItem> detailItems, List<ALVIVODetailItem> packageListDetailItems)> CreateDetailItemsAsync(
            string parameterInfo,
            string culture,
            string initialObservations,
            string initialObservationsParameterId,
            Action OnSetValue,
            AnomalyExecutionBase anomalyExecution);
    }
}
