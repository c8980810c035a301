/*
 * Operation views valued 2, 4, 8 and 16, with no member at 0 or 1. The screen names below are
 * aliases sharing those values, so Pending equals PendingOperations.
 */
namespace PelviDor.Mobile.Presentation.Logic.Views.Operations {
    public enum OperationTypesViewEnum {
        PendingOperations = 2,
        FinishedDeliveries = 4,
        FinishedPickings = 8,
        ManualSelection = 16,
        // Names the screens use for the same views.
        Pending = PendingOperations,
        ChargesCollection = FinishedDeliveries,
        PenaltyCollection = FinishedPickings,
        SpecialOperationsWithDayMenu = ManualSelection
    }
}
