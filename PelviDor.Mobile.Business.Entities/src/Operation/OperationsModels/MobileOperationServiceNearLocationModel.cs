/*
 * Payload adding latitude and longitude, kept as strings, and a G3code to the inherited service
 * number.
 */
namespace PelviDor.Mobile.Business.Entities.Operation.OperationsModels
{
    public class MobileOperationServiceNearLocationModel : ServiceMobileOperationModel
    {       
        public string Latitude { get; set; }

        public string Longitude { get; set; }

        public string G3code { get; set; }
    }
}
