using JalvaNex.Libraries.Utilities.Attributes;

namespace PelviDor.Mobile.Business.Entities.Operation
{
    /// <summary>
    /// None has code "N" and an empty label. The members after it count up implicitly to 1 and 2.
    /// </summary>
    public enum ServiceReimbursementTypeEnum
    {
        [StringValue("N", "")]
        None = 0, 
        [StringValue("A", "Adelanto")]
        Prepayment,
        [StringValue("R", "Reembolso")]
        Reimbursement,
    }
}
