/*
 * Filters for the main service list. Each is a distinct power of two from 1 to 256, so filters
 * combine bitwise; for example, Deliveries | LateDeliveries is 4 + 8 = 12.
 */
namespace PelviDor.Mobile.Presentation.Logic.Views.Main {
    public enum ViewOptions {
        AllServices = 1,
        LateServices = 2,
        Deliveries = 4,
        LateDeliveries = 8,
        Pickings = 16,
        LatePickings = 32,
        DepositedInFranchise = 64,
        DepositedInPointcorner = 128,
        PickingsAsignedInPointCorner = 256
    }
}
