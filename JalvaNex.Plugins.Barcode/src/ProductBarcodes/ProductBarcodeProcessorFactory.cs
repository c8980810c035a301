/*
 * Creates ProductBarcodeProcessor instances behind IProductBarcodeProcessorFactory, passing every
 * argument straight to the matching constructor. One overload also takes a
 * ProductBarcodeDefinition.
 */
namespace JalvaNex.Plugins.Barcode.ProductBarcodes
{
    public class ProductBarcodeProcessorFactory: IProductBarcodeProcessorFactory
    {
        /// <summary>
        /// Each call returns a new processor, and nothing is cached or shared between calls.
        /// </summary>
        public ProductBarcodeProcessor GetProductBarcodeProcessor(EAN128Manager manager, string customBarcodes)
        {
            return new ProductBarcodeProcessor(manager, customBarcodes);
        }

        public ProductBarcodeProcessor GetProductBarcodeProcessor(ProductBarcodeDefinition barcodeDefinition
                                                                , EAN128Manager manager
                                                                , string customBarcodes)
        {
            return new ProductBarcodeProcessor(barcodeDefinition, manager, customBarcodes);
        }
    }
}
