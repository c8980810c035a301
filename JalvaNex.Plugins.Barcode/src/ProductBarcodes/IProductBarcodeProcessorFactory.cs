/*
 * Creates a ProductBarcodeProcessor from an EAN128Manager and a custom-barcodes string, optionally
 * for one read ProductBarcodeDefinition.
 */
namespace JalvaNex.Plugins.Barcode.ProductBarcodes
{
    public interface IProductBarcodeProcessorFactory
    {
        ProductBarcodeProcessor GetProductBarcodeProcessor(EAN128Manager manager, string customBarcodes);
        ProductBarcodeProcessor GetProductBarcodeProcessor(ProductBarcodeDefinition barcodeDefinition, EAN128Manager manager, string customBarcodes);
    }
}
