/*
 * Exposes which kind of barcode read a presentation expects, using the device library's read type.
 */
using PelviDor.Mobile.Libraries.Interfaces.Device;

namespace PelviDor.Mobile.Presentation.Logic.Common {
    public interface IBarcodeReaderPresentation {
        BarcodeReadTypeEnum BarcodeReadType { get; set; }
    }
}
