/*
 * Totals across the selected services: counts of services and volumes, plus amount, payment and
 * reimbursement totals. The totals are decimals, each paired with a read-only formatted string,
 * and Clear resets them.
 */
using PelviDor.Mobile.Business.Entities.Operation;
 
namespace PelviDor.Mobile.Presentation.Logic.Views.Amounts {
    public interface ITotalsPresentation {
        string FormattedServicesVolumes { get; }
        string FormattedTotalAmount { get; }
        string FormattedTotalPayment { get; }
        string FormattedTotalReembursement { get; }
        int SelectedServices { get; set; }
        int SelectedVolumes { get; set; }
        decimal TotalAmount { get; set; }
        decimal TotalPayment { get; set; }
        decimal TotalReembursement { get; set; }
        string ReembursementDescription { get; }
        ServiceTypeEnum ServiceType { get; set; }
        void Clear();
    }
}
