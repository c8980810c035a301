/*
 * Picks the volumes-received strategy from the navigation parameters. Outside anomaly context it
 * returns the current execution. Anomalies from any origin other than MarkServices get the anomaly
 * variant, and MarkServices anomalies get the self-assign variant.
 */
using PelviDor.Mobile.Application.Core.Models.ViewModelParameters;

namespace PelviDor.Mobile.Application.Core.ViewModels.VolumesReceived.Execution
{
    public static class VolumesReceivedExecutionFactory
    {
        public static VolumesReceivedExecutionBase GetExecution(VolumesReceivedParameters navParameters)
        {
            if (!navParameters.IsAnomalyContext)
                return new VolumesReceivedCurrentExecution(navParameters);
            else if (navParameters.IsAnomalyContext && navParameters.AnomalyOrigin != AnomalyOrigin.MarkServices)
                return new VolumesReceivedAnomalyExecution(navParameters);
            else
                return new VolumesReceivedAnomalySelfAssignExecution(navParameters);
        }
    }
}
