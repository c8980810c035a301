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

        // Names the other parts use for this enum: a name set to another member stands for
        // that member (the callers set and read it under both names); the rest follow on.
        [StringValue("04", "PrivateCollection")]
        PrivateCollection = 3,
        [StringValue("05", "ConCobyEnt")]
        ConCobyEnt = 4,
        [StringValue("06", "ConCobyVol")]
        ConCobyVol = 5,
        [StringValue("07", "ThirdPartyReception")]
        ThirdPartyReception = 6,
        [StringValue("08", "Deliver")]
        Deliver = 7,
        [StringValue("09", "CollectInUserFranquise")]
        CollectInUserFranquise = 8,
        [StringValue("10", "CollectInOtherFranquise")]
        CollectInOtherFranquise = 9,
    }
}
