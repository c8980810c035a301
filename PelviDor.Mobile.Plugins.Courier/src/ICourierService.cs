/*
 * Declares the courier operations that callers use: deposit a basic or detailed parcel, retry or
 * cancel a pickup by tracking number, and list a parcel's events. Each call takes the full
 * configuration, so there is no separate setup step. Each reports its outcome as a response object
 * with a Success, Error or Cancelled status.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using PelviDor.Mobile.Plugins.Courier.Common;
using PelviDor.Mobile.Plugins.Courier.Models;

namespace PelviDor.Mobile.Plugins.Courier
{
    public interface ICourierService
    {
        Task<CourierServiceResponse<BoxInfo>> DepositParcelAsync(CourierConfiguration configuration,
                                                                 ParcelInfo parcelInfo,
                                                                 CancellationToken cancellationToken = default);

        Task<CourierServiceResponse<BoxInfo>>
            DepositDetailedParcelAsync(CourierConfiguration configuration,
                                       ParcelDetailedInfo parcelInfo,
                                       CancellationToken cancellationToken = default);

        Task<CourierServiceResponse<BoxInfo>> RetryParcelAsync(CourierConfiguration configuration,
                                                               RetryInfo retryInfo,
                                                               CancellationToken cancellationToken = default);

        /// <summary>
        /// Returns the untyped response, since a successful cancel carries no payload.
        /// </summary>
        Task<CourierServiceResponse> CancelParcelAsync(CourierConfiguration configuration,
                                                       string trackingNumber,
                                                       CancellationToken cancellationToken = default);

        Task<CourierServiceResponse<List<EventInfo>>>
            GetParceEventsAsync(CourierConfiguration configuration,
                                string trackingNumber,
                                CancellationToken cancellationToken = default);
    }
}
