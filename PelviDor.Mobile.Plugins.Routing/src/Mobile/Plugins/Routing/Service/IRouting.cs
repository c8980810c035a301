using System.Threading;
using System.Threading.Tasks;
using PelviDor.Mobile.Plugins.Routing.Model.Optimize;
using PelviDor.Mobile.Plugins.Routing.Model.Solution;

namespace PelviDor.Mobile.Plugins.Routing.Service
{
    /// <summary>
    /// Plans the order in which a vehicle visits the services of a request.
    /// </summary>
    public interface IRouting
    {
        /// <summary>
        /// Status of the last optimization: Processing while it runs, then Ok, Cancelled or Error.
        /// </summary>
        OptimizeStatusEnum LatestOptimizeStatus { get; }

        /// <summary>
        /// A request that can't be planned comes back as an error and no result. When the given
        /// number of seconds passes first, or the token is cancelled, it throws
        /// TaskCanceledException.
        /// </summary>
        Task<(OptimizeError Error, OptimizeResult Result)> OptimizeRouteAsync(OptimizeRouteRequest request, string maxSecondsToWaitForResponse, CancellationToken cancellationToken);
    }
}
