/*
 * Manifest-delivery payload with parent service, notes, the manifest date as a string, pick type,
 * images, G3code and signature fields. SavedImages and NumberPictures are nullable ints, so null
 * ("not set") stays distinct from 0, unlike the int counts on other models.
 */
using JalvaNex.Libraries.Utilities.CustomAttributes;
using System.Collections.Generic;

namespace PelviDor.Mobile.Business.Entities.Operation.OperationsModels
{
    [CamelCaseNamingStrategy]
    public class MobileOperationManifestDeliveryModel : ServiceMobileOperationModel
    {
        public string ParentServiceNumber { get; set; }

        public string Notes { get; set; }

        public string ManifestDate { get; set; }

        public int PickType { get; set; }

        public int? SavedImages { get; set; }

        public List<string> ImagesFileNames { get; set; }

        public int? NumberPictures { get; set; }

        public string G3code { get; set; }

        public string SignImage { get; set; }

        public string SignType { get; set; }
    }
}
