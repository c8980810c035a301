/*
 * Marked-services payload implementing IAssignVolumesModel, with parent service, notes, an int
 * Result, picture counts, image file names and G3code.
 */
using PelviDor.Mobile.Business.Entities.Operation.TaskOperation.OperationClasses;
using JalvaNex.Libraries.Utilities.CustomAttributes;
using System.Collections.Generic;

namespace PelviDor.Mobile.Business.Entities.Operation.OperationsModels
{
    [CamelCaseNamingStrategy]
    public class MobileOperationMarkedServicesModel : ServiceMobileOperationModel, IAssignVolumesModel
    {
        public int PickType { get; set; }

        public string ParentServiceNumber { get; set; }

        public string Notes { get; set; }

        public int Result { get; set; }

        public int NumberPictures { get; set; }

        public int SavedImages { get; set; }

        public List<string> ImagesFileNames { get; set; }

        /// <summary>
        /// Volumes has no JsonIgnore, so by default Newtonsoft writes these bytes as base64.
        /// </summary>
        public byte[] Volumes { get; set; }

        public string G3code { get; set; }
    }
}
