/*
 * Capture record whose JSON content depends on CaptureType, through Newtonsoft's convention of
 * calling a public ShouldSerialize method named after each property.
 */
using JalvaNex.Libraries.Utilities.CustomAttributes;

namespace PelviDor.Mobile.Business.Entities.Operation.OperationsModels
{
    [CamelCaseNamingStrategy]
    public class MobileOperationRequestedCaptureModel : MobileOperationBaseModel
    {
        public string CaptureID { get; set; }

        public string Status { get; set; }

        public string CaptureType { get; set; }

        public string SignImage { get; set; }

        public string ImageName { get; set; }

        public string ServiceSatisfaction { get; set; }

        public string NoOffers { get; set; }

        public string Capture { get; set; }

        /// <summary>
        /// Comparisons are exact and case-sensitive. "image" writes Capture and ImageName and skips
        /// the three signature fields; "signature" does the reverse; any other value, "Image" or
        /// null included, writes none of the five.
        /// </summary>
        public bool ShouldSerializeCapture()
        {
            return CaptureType == "image";
        }

        public bool ShouldSerializeImageName()
        {
            return CaptureType == "image";
        }

        public bool ShouldSerializeServiceSatisfaction()
        {
            return CaptureType == "signature";
        }

        public bool ShouldSerializeNoOffers()
        {
            return CaptureType == "signature";
        }

        public bool ShouldSerializeSignImage()
        {
            return CaptureType == "signature";
        }
    }
}
