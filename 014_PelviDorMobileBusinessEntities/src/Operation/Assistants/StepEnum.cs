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
        ReturnsAfter = 12
    }
}
