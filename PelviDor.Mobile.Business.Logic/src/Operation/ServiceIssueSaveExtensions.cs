/*
 * Builds a caption for an issue save from the number of services, or the single service's number,
 * and the total volume count.
 */
using System.Linq;
using PelviDor.Mobile.Business.Entities.Operation;

namespace PelviDor.Mobile.Business.Logic.Operation
{
    public static class ServiceIssueSaveExtensions
    {
        public static string GetServicesImageDescription(this IssueSave issueSave)
        {
            // At least one service is required, because First throws on an empty list.
            string servicesText = issueSave.Services.Count > 1
                ? $"{issueSave.Services.Count} envíos"
                : issueSave.Services.First().ServiceNumber;

            int volumeCount = 0;
            foreach (var service in issueSave.Services)
            {
                // A service with null Volumes counts as one volume. Example: services with null
                // and three volumes give 4.
                if (service.Volumes == null)
                    volumeCount++;
                else
                    volumeCount += service.Volumes.Count;
            }

            return $"{servicesText}, {volumeCount} bultos";
        }



    }
}
