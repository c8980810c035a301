namespace PelviDor.Mobile.Business.Logic.Operation
{
    /// <summary>
    /// What the amounts screen settled for one service of the execution: the reimbursement to
    /// collect, the volumes processed and whether the shipping cost was paid.
    /// </summary>
    public class AmountsInfo
    {
        public string ServiceNumber { get; set; }

        public decimal Reembursement { get; set; }

        public int ProcessedVolumes { get; set; }

        public bool ShippingCostPaid { get; set; }
    }
}
