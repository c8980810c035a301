/*
 * Marked-picking payload with the same eleven members as MobileOperationMarkedDeliveryModel,
 * implementing IAssignVolumesModel and IAnomaliesModel.
 */
using PelviDor.Mobile.Business.Entities.Operation.TaskOperation.OperationClasses;
using PelviDor.Mobile.Business.Entities.Sync.Anomalies;
using JalvaNex.Libraries.Utilities.CustomAttributes;
using System.Collections.Generic;

namespace PelviDor.Mobile.Business.Entities.Operation.OperationsModels
{
    [CamelCaseNamingStrategy]
    public class MobileOperationMarkedPickingModel : ServiceMobileOperationModel, IAssignVolumesModel, IAnomaliesModel
    {
        public int PickType { get; set; }

        public string ParentServiceNumber { get; set; }

        public string AssignmentOperationDescription { get; set; }

        public string G3Code { get; set; }

        public int NumberOfPictures { get; set; }

        public int SavedImages { get; set; }

        public List<string> ImagesFileNames { get; set; }

        public byte[] Volumes { get; set; }

        public string G2code { get; set; }

        public Dictionary<string, object> AnomalyValues { get; set; }

        /// <summary>
        /// StateType chooses the path in AnomaliesModelContractResolver. The anomaly state string
        /// keeps AnomalyValues nested and lifts Notes to the top; any other value, including null,
        /// flattens every entry.
        /// </summary>
        public string StateType { get; set; }
    }
}
