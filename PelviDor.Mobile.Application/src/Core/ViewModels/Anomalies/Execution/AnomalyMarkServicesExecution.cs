/*
 * Answers the anomaly screen's questions from the service assignment list. Volume checks read
 * PresentationContainer's assignments, while photos and service numbers come from the
 * ServiceAssignmentList singleton.
 */
using System.Collections.Generic;
using System.Linq;
using JalvaNex.Libraries.Utilities.Extensions;
using PelviDor.Mobile.Business.Logic.Operation;
using PelviDor.Mobile.Presentation.Logic.Common;

namespace PelviDor.Mobile.Application.Core.ViewModels.Anomalies.Execution
{
    internal class AnomalyMarkServicesExecution : AnomalyExecutionBase
    {
        public override bool AllVolumesAreRead(int minVolumes)
        {
            var assignments = PresentationContainer.Assignment.Assignments;
            // Passes when every assignment has read all its volumes, or when every assignment has
            // reached the minimum. With reads 3/3 and 2/5 and a minimum of 2, the first test
            // fails, the second passes, and the result is true.
            return assignments.SafeAll(a => a.Value.VolumesRead >= a.Value.VolumesTotal) ||
                   assignments.SafeAll(a => a.Value.VolumesRead >= minVolumes);
        }

        public override int GetPhotosCount() => ServiceAssignmentList.Instance.Photos?.Count ?? 0;


        public override IEnumerable<string> GetServiceNumbers()
        {
            // Yields the service numbers lazily, in dictionary value order.
            return ServiceAssignmentList.Instance.Assignments.Values.Select(a => a.ServiceNumber);
        }

        public override bool HasMinVolumesRead(int minVolumes)
        {
            // Tests the volumes read of every assignment against the minimum, as AllVolumesAreRead
            // does, and gives false when there is no assignment list.
            return PresentationContainer.Assignment.Assignments?.Values.All(a => a.VolumesRead >= minVolumes) ?? false;
        }
    }
}
