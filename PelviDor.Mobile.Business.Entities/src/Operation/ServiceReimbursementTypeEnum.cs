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

        // Names the other parts use for this enum: a name set to another member stands for
        // that member (the callers set and read it under both names); the rest follow on.
        NoReembolso = 3,
        MachineToMachineClearing = Reimbursement,
        NoReimbursement = 5,
        GastoEnvio = 6,
        Pay = 7,
        NotApplicable = 8,
        Advances = Prepayment,
        Cash = Reimbursement,
        Unknown = 11,
        ServicesList = 12,
    }
}
