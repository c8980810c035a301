/*
 * Holds one barcode with its symbology and reads application identifier (AI) values from it. The
 * AI table is parsed by Helper.ParseEAN128 on first use and then cached. GetEAN128AiDecimal builds
 * on GetEAN128AI to return numbers.
 */
using JalvaNex.Plugins.Barcode.Common;
using System.Collections.Generic;
using System.Globalization;

namespace JalvaNex.Plugins.Barcode.ProductBarcodes
{
    public class ProductBarcodeDefinition
    {
        public SymbologyEnum BarcodeType
        {
            get { return _barcodeType; }
        }

        private Dictionary<string, string> _aiList;

        public Dictionary<string, string> AiList
        {
            get
            {
                // The barcode is parsed only once; later calls reuse the cached dictionary.
                if (_aiList == null)
                    _aiList = Helper.ParseEAN128(_barcode);
                return _aiList;
            }
        }

        private string _barcode;

        public string Barcode
        {
            get { return _barcode; }
        }

        private SymbologyEnum _barcodeType;

        public ProductBarcodeDefinition()
        {
            _barcode = "";
            _barcodeType = SymbologyEnum.OTHER;
        }

        public ProductBarcodeDefinition(string barcode, SymbologyEnum barcodeType)
        {
            _barcode = barcode;
            _barcodeType = barcodeType;
        }

        public string GetEAN128AI(string ai)
        {
            // Only EAN128 and DATAMATRIX barcodes are read. Any other symbology, and any absent
            // AI, yields an empty string.
            if (_barcodeType == SymbologyEnum.EAN128 || _barcodeType == SymbologyEnum.DATAMATRIX)
            {
                if (AiList.ContainsKey(ai))
                {
                    return AiList[ai];
                }
                else
                {
                    return "";
                }
            }
            else
            {
                return "";
            }
        }

        public decimal GetEAN128AiDecimal(string ai)
        {
            string value = GetEAN128AI(ai);
            if (string.IsNullOrEmpty(value))
            {
                return decimal.Zero;
            }
            else
            {
                // en-US parsing expects a period as decimal separator, so "12.50" gives 12.50.
                // Text that is not a number makes decimal.Parse throw.
                return decimal.Parse(value, new CultureInfo("en-US"));
            }
        }

        public void Clear()
        {
            // Only the barcode text is emptied; the symbology and any AiList already parsed stay
            // as they were.
            _barcode = "";
        }
    }
}
