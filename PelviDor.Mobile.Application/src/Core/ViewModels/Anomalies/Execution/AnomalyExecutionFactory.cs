/*
 * Picks the anomaly data source from where the anomaly screen was opened.
 */
using PelviDor.Mobile.Application.Core.Models.ViewModelParameters;
using PelviDor.Mobile.Application.Core.Services;

namespace PelviDor.Mobile.Application.Core.ViewModels.Anomalies.Execution
{
    public static class AnomalyExecutionFactory
    {
        public static AnomalyExecutionBase GetAnomalyExecution(AnomalyOrigin anomalyOrigin)
        {
            switch (anomalyOrigin)
            {
                case AnomalyOrigin.MarkServices:
                    return new AnomalyMarkServicesExecution();
            }

            // Every origin other than MarkServices falls back to the current execution.
            return new AnomalyCurrentExecution();
        }
    }
}
