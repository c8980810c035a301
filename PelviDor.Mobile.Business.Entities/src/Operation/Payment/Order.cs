/*
 * Payment order request whose constructor fills all five string properties, in parameter order.
 * Amount is a string too, so its number format is set by the caller. Public setters allow changes
 * after construction.
 */
namespace PelviDor.Mobile.Business.Entities.Operation.Payment
{
    public class Order
    {
        public Order(string paymentprovider, string mobile, string reference, string concept, string amount)
        {
            PaymentProvider = paymentprovider;
            Mobile = mobile;
            Reference = reference;
            Concept = concept;
            Amount = amount;
        }

        public string PaymentProvider { get; set; }
        public string Mobile { get; set; }
        public string Reference { get; set; }
        public string Concept { get; set; }
        public string Amount { get; set; }
    }
}
