/*
 * Result of an order call: an order id plus a result code and detail, all strings.
 */
namespace PelviDor.Mobile.Business.Entities.Operation.Payment
{
   public  class OrderOut
    {
        public string OrderId { get; set; }
        public string ResultCode { get; set; }
        public string ResultDetail { get; set; }
    }
}
