/*
 * Tells whether an element is required or not used at all.
 */
namespace JalvaNex.Plugins.Barcode.ProductBarcodes
{
    public enum UsageTypeEnum
    {
        NotUsed,
        Required
    }
}
