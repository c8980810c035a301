/*
 * Declares a contract for applying authorization settings and asynchronously obtaining a
 * cancellable string token wrapped in a courier service response.
 */
using PelviDor.Mobile.Plugins.Courier.Common;
using System.Threading;
using System.Threading.Tasks;

namespace PelviDor.Mobile.Plugins.Courier.Authorization
{
    public interface IAuthorizationManager
    {
        Task<CourierServiceResponse<string>> GetTokenAsync(CancellationToken cancellationToken = default(CancellationToken));

        void Configure(AuthorizationConfiguration configuration);
    }
}
