using JalvaNex.Plugins.Barcode.ProductBarcodes;
using JalvaNex.Plugins.Barcode.Scanners;

namespace JalvaNex.Plugins.Barcode.Common
{
    /// <summary>
    /// One decoded barcode with the scanner source and symbology it came from.
    /// </summary>
    public class ScanResult
    {
        public string Code { get; private set; }

        public SymbologyEnum Symbology { get; private set; }

        public ScannerSourceEnum Source { get; private set; }

        public int CodeLength
        {
            // Zero for a null code.
            get { return Code?.Length ?? 0; }
        }

        public ScanResult(string code, ScannerSourceEnum source, SymbologyEnum symbology)
        {
            Code = code;

            Source = source;
            Symbology = symbology;
        }

        /// <summary>
        /// A code of unknown symbology.
        /// </summary>
        public ScanResult(string code, ScannerSourceEnum source) : this(code, source, SymbologyEnum.OTHER)
        {
        }

        /// <summary>
        /// A code handed in without a scanner (e.g. typed or injected): it counts as read by the
        /// current scanner, with unknown symbology.
        /// </summary>
        public ScanResult(string code) : this(code, ScannerSourceEnum.CurrentScanner, SymbologyEnum.OTHER)
        {
        }

        /// <summary>
        /// Creates a new definition on each call.
        /// </summary>
        public ProductBarcodeDefinition GetProductBarcodeDefinition()
        {
            return new ProductBarcodeDefinition(Code, Symbology);
        }
    }
}
