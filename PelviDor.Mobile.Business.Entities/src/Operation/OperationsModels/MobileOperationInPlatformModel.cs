/*
 * In-platform payload implementing IAssignVolumesModel, with parent service, pick type, notes,
 * saved-image count, image file names and G3code. Volumes has no JsonIgnore, so by default
 * Newtonsoft writes the byte array as base64.
 */
using PelviDor.Mobile.Business.Entities.Operation.TaskOperation.OperationClasses;
using JalvaNex.Libraries.Utilities.CustomAttributes;
using System.Collections.Generic;

namespace PelviDor.Mobile.Business.Entities.Operation.OperationsModels
{
    [CamelCaseNamingStrategy]
    public class MobileOperationInPlatformModel : ServiceMobileOperationModel, IAssignVolumesModel
    {
        public string ParentServiceNumber { get; set; }

        public int PickType { get; set; }

        public string Notes { get; set; }

        public int SavedImages { get; set; }

        public List<string> ImagesFileNames { get; set; }

        public string G3code { get; set; }

        public byte[] Volumes { get; set; }
    }
}
