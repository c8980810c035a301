/*
 * Fixed strings for the mobile payment flow: order concept, provider name and a generic error
 * code. The service results are the strings "true" and "false", not bool values.
 */
namespace PelviDor.Mobile.Business.Entities.Operation.Payment
{
    public class MobilePaymentConstants
    {
        public const string OrderConcept = "PAGO ENTREGA ALVIVO";
        public const string PaymentProvider = "MYMOID";
        public const string ServiceResultOK = "true";
        public const string ServiceResultKO = "false";
        public const string GenericErrorCode = "MYMOID_GENERIC_ERROR";

    }
}
