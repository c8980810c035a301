/*
 * Answers the anomaly screen's questions from the shared current execution: its services, anomaly
 * photos and volume reads.
 */
using PelviDor.Mobile.Business.Logic.Operation;
using System.Linq;
using System.Collections.Generic;

namespace PelviDor.Mobile.Application.Core.ViewModels.Anomalies.Execution
{
    public class AnomalyCurrentExecution : AnomalyExecutionBase
    {
        public override bool AllVolumesAreRead(int minVolumes)
        {
            return CurrentExecution.Execution.ServicesExecution.AllVolumesAreRead(minVolumes);
        }

        /// <summary>
        /// An execution with no photo list counts as zero photos.
        /// </summary>
        public override int GetPhotosCount() => CurrentExecution.Execution.AnomalyPhotos?.Count ?? 0;
        

        public override IEnumerable<string> GetServiceNumbers()
        {
            return CurrentExecution.Execution.ServicesExecution.Select(s => s.Key).ToList();
        }

        public override bool HasMinVolumesRead(int minVolumes)
        {
            // A null execution counts as not having the minimum read.
            return CurrentExecution.Execution?.ServicesExecution.HasMinVolumesRead(minVolumes) ?? false;
        }
    }
}
