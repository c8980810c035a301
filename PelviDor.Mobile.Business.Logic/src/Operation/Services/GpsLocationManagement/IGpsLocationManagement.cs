/*
 * Declares an asynchronous geolocation run for a single service entity, returning a bare Task.
 */
using PelviDor.Mobile.Business.Entities.Operation;
using System.Threading.Tasks;

namespace PelviDor.Mobile.Business.Logic.Operation.Services.GpsLocationManagement
{
    public interface IGpsLocationManagement
    {
        Task ExecuteGeoLocationAsync(ServiceEntity service);
    }
}
