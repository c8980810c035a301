/*
 * Mark-transit payload implementing IAnomaliesModel and IAssignVolumesModel;
 * AnomaliesModelContractResolver gives this type extra handling.
 */
using PelviDor.Mobile.Business.Entities.Operation.TaskOperation.OperationClasses;
using PelviDor.Mobile.Business.Entities.Sync.Anomalies;
using JalvaNex.Libraries.Utilities.CustomAttributes;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace PelviDor.Mobile.Business.Entities.Operation.OperationsModels
{
    [CamelCaseNamingStrategy]
    public class MobileOperationMarkTransitModel : ServiceMobileOperationModel, IAnomaliesModel, IAssignVolumesModel
    {
        public int PickType { get; set; }

        public string ParentServiceNumber { get; set; }

        public string AssignmentOperationDescription { get; set; }

        public string G3Code { get; set; }

        public Dictionary<string, object> AnomalyValues { get; set; }

        public string StateType { get; set; }

        public List<string> ImagesFileNames { get; set; }

        public byte[] Volumes { get; set; }

        /// <summary>
        /// AnomaliesModelContractResolver asks to remove this flag from the output. When the flag
        /// is true, it also asks to remove AnomalyValues, AssignmentOperationDescription and
        /// ImagesFileNames.
        /// </summary>
        public bool GeneratedFromAffectedService { get; set; }
    }
}
