/*
 * Sends payment-order requests to a configurable service URL through the shared request helpers of
 * RemoteStoreBase, using the caller's user, password and device for the Basic authorization
 * header. Setting an order posts it as JSON, checking one uses GET and cancelling one uses PUT
 * with no body, all under API version "100".
 */
using System;
using System.Dynamic;
using System.Net.Http;
using System.Threading.Tasks;
using PelviDor.Mobile.Business.Entities.Operation.Payment;
using PelviDor.Mobile.Libraries.Interfaces.Resources.Remote;

namespace PelviDor.Mobile.Resources.Remote.Portable
{
	public class MobilePaymentRemoteStore : RemoteStoreBase, IMobilePaymentRemoteStore
	{
        public string ServiceUrl { get; set; }
        public int Timeout { get; set; } = 100;

		public Task<OrderOut> SetPaymentOrderAsync(Order order, string user, string pass, string device)
		{
			return SafeRequest
				<OrderOut>($"SetOrder", "100", user, pass, device, order);
		}

		public Task<OrderOut> CheckPaymentOrderAsync(string orderid, string user, string pass, string device)
		{
			return SafeRequest
				<OrderOut>($"CheckOrder/MYMOID/{orderid}", "100", user, pass, device, null, HttpMethod.Get); ;
		}

		public Task<OrderOut> CancelPaymentOrderAsync(string orderid, string user, string pass, string device)
		{
			return SafeRequest
				<OrderOut>($"CancelOrder/MYMOID/{orderid}", "100", user, pass, device, null, HttpMethod.Put); ;
		}

		protected override TimeSpan GetTimeout()
		{
			// The four-argument TimeSpan is days, hours, minutes, seconds, so Timeout counts
			// seconds and the default 100 gives a 100-second client timeout.
			return new TimeSpan(0, 0, 0, Timeout);
		}

		protected override string GetServiceUrl()
		{
			return ServiceUrl;
		}
	}
}
