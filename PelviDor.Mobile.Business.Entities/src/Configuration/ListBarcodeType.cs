/*
 * Pairs a BarcodeTypeEnum value with a description string for a list entry.
 */
using PelviDor.Mobile.Business.Entities.Common;

namespace PelviDor.Mobile.Business.Entities.Configuration
{
    public class ListBarcodeType
    {
        public BarcodeTypeEnum BarcodeType { get; set; }
        public string Description { get; set; }
    }
}
