/*
 * A return picking row: its service number, the associated service and whether that was picked, a
 * selection flag, and a read-only image index and formatted number for display.
 */
namespace PelviDor.Mobile.Presentation.Logic.Views.ReturnPicking {
    public interface IReturnPickingPresentation {
        string AssociatedServiceNumber { get; set; }
        bool AssociatedServicePicked { get; set; }
        int AssociatedServicePickedImage { get; }
        string FormattedAssociatedServiceNumber { get; }
        bool Selected { get; set; }
        string ServiceNumber { get; set; }
    }
}
