namespace PelviDor.Mobile.Business.Entities.Operation.Assistants
{
    /// <summary>
    /// Any is -1 and matches no single step. Before and After steps for each capture are
    /// consecutive numbers.
    /// </summary>
    public enum StepEnum
    {
        Any = -1,
        CheckListInstructionToFollow = 1,
        DocCapture1Before = 2,
        DocCapture1After = 3,
        DocCapture2Before = 4,
        DocCapture2After = 5,
        DocCapture3Before = 6,
        DocCapture3After = 7,
        SignatureAfterInsertingDNI = 8,
        SignatureAfterSigning = 9,
        ValorizationBeforeTotals = 10,
        PaymentBefore = 11,
        ReturnsAfter = 12,

        // Names the other parts use for this enum: a name set to another member stands for
        // that member (the callers set and read it under both names); the rest follow on.
        List = 13,
        ScanDocument = 14,
        Signing = 15,
        Summary = 16,
        PrintingSomeDocuments = 17,
        PrintingAllDocuments = 18,
        CaptureDocument = 19,
        ScanDNI = 20,
        ReturnsAndExpenses = 21,
        Totals = 22,
        Payment = 23,
        AdvanceShippingBankDraftReported = 24,
        IdentifyLinealCode = 25,
        IdentifyAuxLinealCode = 26,
        IdentifyCod = 27,
        IdentifyAuxCod = 28,
        IdentifyCenter = 29,
        IdentifySource = 30,
        RecipientAssistantOffice = 31,
        RecipientAssistantIncidents = 32,
    }
}
