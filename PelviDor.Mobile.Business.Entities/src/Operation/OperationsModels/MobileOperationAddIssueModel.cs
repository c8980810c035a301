/*
 * Issue-report payload that implements IAnomaliesModel, so AnomaliesModelContractResolver can use
 * its StateType and AnomalyValues to reshape the JSON. Image counts and file names travel
 * alongside the point and sign fields.
 */
using PelviDor.Mobile.Business.Entities.Operation.TaskOperation.OperationClasses;
using JalvaNex.Libraries.Utilities.CustomAttributes;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace PelviDor.Mobile.Business.Entities.Operation.OperationsModels
{
    [CamelCaseNamingStrategy]
    public class MobileOperationAddIssueModel : ServiceMobileOperationModel, IAnomaliesModel
    {
        public string ServiceType { get; set; }

        public string G3code { get; set; }

        public string G2code { get; set; }

        public string SignType { get; set; }

        public int PickType { get; set; }

        public string ParentServiceNumber { get; set; }

        public int NumberOfPictures { get; set; }

        public List<string> ImagesFileNames { get; set; }

        public int SavedImages { get; set; }


        /// <summary>
        /// JsonIgnore keeps the raw Volumes bytes out of Newtonsoft output.
        /// </summary>
        [JsonIgnore]
        public byte[] Volumes { get; set; }

        public string PointCodeOperation { get; set; }

        public string PointTypeOperation { get; set; }

        public string StateType { get; set; }

        public Dictionary<string, object> AnomalyValues { get; set; }
    }
}
