namespace PelviDor.Mobile.Libraries.Interfaces.Resources.Remote
{
	using PelviDor.Mobile.Business.Entities.Operation.Payment;
	using System.Threading.Tasks;

	/// <summary>
	/// Remote payment order calls: create, check and cancel. Each one carries the web service user,
	/// password and device. The XML comments below list SocketException for an unreachable service
	/// and WebServiceException for a bad response, so callers should handle both.
	/// </summary>
	public interface IMobilePaymentRemoteStore
    {
		/// <summary>
		/// The endpoint is settable, so it can be changed at runtime. It works together with
		/// Timeout, which is given in seconds, so 30 means thirty seconds.
		/// </summary>
		string ServiceUrl { get; set; }

		// <value>Time out calling web service, in seconds</value>
		int Timeout { get; set; }

		/// <summary>
		/// This method sets mobile new order in web service and returns the corresponding response. Handles throws exceptions.
		/// </summary>
		/// <param name="order">Order to create.</param>
		/// <param name="user">Web service user</param>
		/// <param name="pass">Web service password</param>
		/// <param name="device">Web service device</param>
		/// <exception cref="System.Net.Sockets.SocketException">When not cannot gain access to web service</exception>
		/// <exception cref="JalvaNex.WebServices.Exceptions.WebServiceException">The web service response contains incorrect data</exception>
		/// <returns>The response returned by the web service</returns>
		Task<OrderOut> SetPaymentOrderAsync(Order order, string user, string pass, string device);

		/// <summary>
		/// This method checks mobile payment order status in web service and returns the corresponding response. Handles throws exceptions.
		/// </summary>
		/// <param name="orderid">Order's id to check.</param>
		/// <param name="user">Web service user</param>
		/// <param name="pass">Web service password</param>
		/// <param name="device">Web service device</param>
		/// <exception cref="System.Net.Sockets.SocketException">When not cannot gain access to web service</exception>
		/// <exception cref="JalvaNex.WebServices.Exceptions.WebServiceException">The web service response contains incorrect data</exception>
		/// <returns>The response returned by the web service</returns>
		Task<OrderOut>CheckPaymentOrderAsync(string orderid, string user, string pass, string device);

		/// <summary>
		/// This method cancels mobile payment order in web service and returns the corresponding response. Handles throws exceptions.
		/// </summary>
		/// <param name="orderid">Order id to cancel.</param>
		/// <param name="user">Web service user</param>
		/// <param name="pass">Web service password</param>
		/// <param name="device">Web service device</param>
		/// <exception cref="System.Net.Sockets.SocketException">When not cannot gain access to web service</exception>
		/// <exception cref="JalvaNex.WebServices.Exceptions.WebServiceException">The web service response contains incorrect data</exception>
		/// <returns>The response returned by the web service</returns>
		Task<OrderOut> CancelPaymentOrderAsync(string orderid, string user, string pass, string device);
	}
}
