using JalvaNex.Libraries.Utilities.Attributes;

namespace PelviDor.Mobile.Business.Entities.Operation
{
    /// <summary>
    /// The first StringValue is the two-digit code and the second the label. Each code is the enum
    /// value plus one, so AlreadyPaid (0) maps to "01".
    /// </summary>
    public enum CollectTypeEnum
    {
        // Portes pagados -> PGA
        [StringValue("01", "Portes pagados")]
        AlreadyPaid = 0,
        // Portes debidos -> PTE
        [StringValue("02", "Portes debidos")]
        ToBePaid = 1,
        // Tercera ciudad -> 3CD
        [StringValue("03", "Tercera ciudad")]
        PaidBy3rdParty = 2, // "Pagados en origen", Sin amortización
    }
}
