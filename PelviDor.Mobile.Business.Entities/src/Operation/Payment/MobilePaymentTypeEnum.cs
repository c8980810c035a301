using JalvaNex.Libraries.Utilities.Attributes;

namespace PelviDor.Mobile.Business.Entities.Operation.Payment
{
    // El codigo de pago movil ({0}{1}) que es bastante largo, corresponde a <MOBILE_PAYMENT_TYPE_ENUM>{0chars<char20>} + "_" + <ID_DOCUMENT_SERVER>{char18?}"
    public enum MobilePaymentTypeEnum
    {
        /// <summary>
        /// None and Regular share the code "N", so that code alone cannot tell them apart.
        /// </summary>
        [StringValue("N")]
        None = 0,
        [StringValue("N")]
        Regular = 1,
        [StringValue("M")]
        Mymoid = 2,

        // Names the other parts use for this enum: a name set to another member stands for
        // that member (the callers set and read it under both names); the rest follow on.
        Mobile = Mymoid,
        PrePaid = 4,
        Cash = 5,
        ShowCode = Mymoid,
        [StringValue("M")]
        MyMoid = Mymoid,
    }
}
