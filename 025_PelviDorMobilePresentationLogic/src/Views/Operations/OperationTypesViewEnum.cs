namespace PelviDor.Mobile.Presentation.Logic.Views.Operations {
    /// <summary>
    /// Values are powers of two starting at 2, so they can be combined.
    /// </summary>
    public enum OperationTypesViewEnum {
        PendingOperations = 2,
        FinishedDeliveries = 4,
        FinishedPickings = 8,
        ManualSelection = 16,
        // Names the screens use: Pending is PendingOperations; the rest are views of their own.
        Pending = PendingOperations,
        ChargesCollection = 32,
        PenaltyCollection = 64,
        SpecialOperationsWithDayMenu = 128
    }
}
