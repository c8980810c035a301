/*
 * The amounts and volumes of one service as the amounts screen shows them. Reimbursement, shipping
 * cost and volume counts are settable raw values, and read-only formatted strings stand beside
 * them. Flags cover selection, warnings, errors, the add and remove buttons, and whether partial
 * service or missing volume reads are allowed.
 */
using PelviDor.Mobile.Business.Entities.Operation;

namespace PelviDor.Mobile.Presentation.Logic.Views.Amounts {
    public interface IAmountsPresentation {
        ServiceCommitionTypeEnum CommitionType { get; set; }
        string FormattedReembursement { get; }
        string FormattedServiceAmount { get; }
        string FormattedVolumes { get; }
        int MaxVolumesAllowed { get; }
        int PreviousVolumesToDeliver { get; set; }
        /// <summary>
        /// Reembursement and ReembursementAbs are both settable, and this contract does not tie one
        /// to the other.
        /// </summary>
        decimal Reembursement { get; set; }
        decimal ReembursementAbs { get; set; }
        ServiceReimbursementTypeEnum ReembursementType { get; set; }
        bool Selected { get; set; }
        int SelectedImageIndex { get; }
        string ServiceNumber { get; set; }
        ServiceTypeEnum ServiceType { get; set; }
        decimal ShippingCost { get; set; }
        bool ShippingCostSelectable { get; set; }
        VolumesManagementEnum VolumeManagement { get; set; }
        int Volumes { get; set; }
        int VolumesToDeliver { get; set; }
        bool CanSumReembursement { get; set; }
        bool ShowWarning { get; }
        bool ShowError { get; }
        bool ShowAddRemoveButtons { get; }
        bool ServiceWithoutAllVolumesReadNotAllowed { get; set; }
        bool PartialServiceNotAllowed { get; set; }
    }
}
