/*
 * Turns one or more scans of a product barcode into a product code, quantity, unit price, batch,
 * serial number, container SSCC and attribute values, and decides when the item counts as fully
 * read. ProcessBarcode routes each scan by symbology. UPC-A and EAN-8 pass through with quantity
 * 1, and EAN-13 is checked against in-store prefixes for an embedded weight, price or count.
 * GS1-128, DataMatrix and RSS Expanded scans go through application-identifier handling driven by
 * an EAN128Manager, and any other symbology is tried against a custom regular expression. State
 * builds up across calls until StartNewBarcode clears it, so GS1 data spread over several labels
 * of the same symbology can complete one item, and a temporary manager, while set, replaces the
 * constructor's manager for all GS1 handling.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using JalvaNex.Plugins.Barcode.Common;

namespace JalvaNex.Plugins.Barcode.ProductBarcodes
{
    public class ProductBarcodeProcessor
    {
        /// <summary>
        /// Chooses how ParseDateValue corrects a two-digit year: noCheck keeps the parsed year,
        /// assumePastDate moves dates more than a year ahead back a century, and assumeFutureDate
        /// moves dates more than 20 years back forward a century.
        /// </summary>
        public enum ParseDateAIValueHints { noCheck, assumePastDate, assumeFutureDate }

        /// <summary>
        /// Built from the customBarcodes pattern; while it is null, ProcessCustomBarcode matches
        /// nothing.
        /// </summary>
        readonly Regex CustomBarcodesRegEx;

        /// <summary>
        /// Raw product code from the last scan that supplied one; ProductBarcode may return only a
        /// checked suffix of it.
        /// </summary>
        string _productBarcode;
        private EAN128Manager _ean128Manager;
        /// <summary>
        /// Overrides _ean128Manager while set; see the EAN128Manager property.
        /// </summary>
        private EAN128Manager _temporaryEAN128Manager;

        public string Batch { get; private set; }
        public string SerialNumber { get; private set; }

        public decimal? Quantity { get; private set; }

        public decimal? UnitPrice { get; private set; }

        public string Barcode { get; private set; }

        /// <summary>
        /// Set by in-store weight codes, by in-store count codes with a nonzero count, and by GS1
        /// quantity AIs when the manager marks quantity as not editable.
        /// </summary>
        public bool LockQuantity { get; private set; }

        public bool LockPrUnit { get; private set; }

        public bool ReadComplete { get; private set; }

        public string ContainerSSCC { get; private set; }

		public bool OnlySSCC { get; private set; }

		/// <summary>
		/// Symbology of the first scan since StartNewBarcode; ProcessBarcode ignores later scans of
		/// a different type.
		/// </summary>
		public SymbologyEnum? Symbology { get; private set; }

        /// <summary>
        /// For EAN-13 and EAN128 scans, tries the last 14, then 13, then 8 characters of the stored
        /// code and returns the first suffix for which Helper.CalculateEan13ChecksumDigit gives
        /// back the same string, falling back to the whole code. DataMatrix, RSS Expanded and all
        /// other types get the stored code unchanged.
        /// </summary>
        public string ProductBarcode
        {
            get
            {
                if (Symbology.HasValue == false || (Symbology.Value != SymbologyEnum.EAN13 && Symbology.Value != SymbologyEnum.EAN128))
                    return _productBarcode;
                else
                {
                    string eanBarcode;

                    if (_productBarcode.Length >= 14)
                    {
                        eanBarcode = _productBarcode.Substring(_productBarcode.Length - 14, 14);
                        if (eanBarcode == Helper.CalculateEan13ChecksumDigit(eanBarcode))
                            return eanBarcode;
                    }

                    if (_productBarcode.Length >= 13)
                    {
                        eanBarcode = _productBarcode.Substring(_productBarcode.Length - 13, 13);
                        if (eanBarcode == Helper.CalculateEan13ChecksumDigit(eanBarcode))
                            return eanBarcode;
                    }

                    if (_productBarcode.Length >= 8)
                    {
                        eanBarcode = _productBarcode.Substring(_productBarcode.Length - 8, 8);
                        if (eanBarcode == Helper.CalculateEan13ChecksumDigit(eanBarcode))
                            return eanBarcode;
                    }

                    return _productBarcode;
                }
            }
        }

        /// <summary>
        /// Set when a quantity came from a GS1 AI, a serial number or a regex qty group;
        /// StartNewBarcode clears it.
        /// </summary>
        public bool QtyRead { get; private set; }
        public bool BatchRead { get; private set; }
        public bool SerialNrRead { get; private set; }

        /// <summary>
        /// All GS1 handling reads its configuration through this property, so a temporary manager
        /// takes effect on the next scan without replacing the permanent one. When it is null,
        /// quantity, batch, serial and attribute mapping are skipped.
        /// </summary>
        private EAN128Manager EAN128Manager
        {
            get
            {
                if (_temporaryEAN128Manager != null) return _temporaryEAN128Manager;
                return _ean128Manager;
            }
        }

        public ProductBarcodeDefinition BarcodeDefinition { get; private set; }

        /// <summary>
        /// may contain UNIT_QTY_IA
        /// </summary>
        public Dictionary<string, string> AllAppIdentifiers { get; private set; }

        /// <summary>
        /// not containing UNIT_QTY_IA
        /// to control screen return values correctly
        /// </summary>
        protected Dictionary<string, string> EAN128AppIdentifiers { get; private set; }

        public Dictionary<string, string> EAN128AttribValues { get; private set; }

        /// <summary>
        /// Prefix lists parsed from the constructor argument; only ProcessBarcodeEAN13 reads them.
        /// </summary>
        private InstoreEanProcessingPrefixes InstoreEanProcessing { get; set; }

        /// <summary>
        /// Selects how an in-store EAN-13 yields its product code: the first seven characters when
        /// set, otherwise Helper.GetInStoreBarcode.
        /// </summary>
        public bool LookForInstoreBarcodePrefix { get; set; }
        public bool UsePLUFromInstoreBarcodes { get; set; }
        public bool RemoveLeftZerosFromPLU { get; set; }

        public ProductBarcodeProcessor(EAN128Manager manager, string customBarcodes)
            : this(manager, customBarcodes, string.Empty)
        {
        }

        /// <summary>
        /// Filled from an in-store PLU or a custom regex product group; the fixed-format
        /// symbologies set it back to empty.
        /// </summary>
        public string Reference { get; private set; } = "";

        public ProductBarcodeProcessor(EAN128Manager manager, string customBarcodes, string instoreEanProcessingPrefixes)
        {
            _ean128Manager = manager;

            AllAppIdentifiers = new Dictionary<string, string>();
            EAN128AppIdentifiers = new Dictionary<string, string>();
            EAN128AttribValues = new Dictionary<string, string>();

            // Only an exact empty string leaves the pattern unset.
            if (customBarcodes != "")
                CustomBarcodesRegEx = new Regex(customBarcodes);

            // A null or empty prefix setting falls back to this default list, so the parser always
            // gets a non-empty string.
            if (string.IsNullOrEmpty(instoreEanProcessingPrefixes))
                instoreEanProcessingPrefixes = "28,29|25|26,27";

            InstoreEanProcessing = InstoreEanProcessingParser.Parse(instoreEanProcessingPrefixes);
        }

        /// <summary>
        /// Processes the definition at once without StartNewBarcode, so Quantity and the flags
        /// start from their field defaults rather than from the manager's QtyRequirements.
        /// </summary>
        public ProductBarcodeProcessor(ProductBarcodeDefinition barcodeDefinition, EAN128Manager manager, string customBarcodes)
            : this(manager, customBarcodes)
        {
            ProcessBarcode(barcodeDefinition);
        }

        public void ProcessBarcode(ProductBarcodeDefinition barcodeDefinition)
        {
            // Stored before the symbology check, so it reflects the latest definition even when
            // the scan is then ignored.
            BarcodeDefinition = barcodeDefinition;

            // A scan of a different type from the one already started is dropped; StartNewBarcode
            // must run first to switch types.
            if (Symbology.HasValue && Symbology != barcodeDefinition.BarcodeType)
                return;

            Symbology = barcodeDefinition.BarcodeType;

            Barcode = barcodeDefinition.Barcode;

            switch (Symbology)
            {
                case SymbologyEnum.UPCA:
                    ProcessBarcodeUPCA(Barcode);
                    break;

                case SymbologyEnum.EAN8:
                    ProcessBarcodeEAN8(Barcode);
                    break;

                case SymbologyEnum.EAN13:
                    ProcessBarcodeEAN13(Barcode);
                    break;

                case SymbologyEnum.EAN128:
                case SymbologyEnum.DATAMATRIX:    //DataMatrix
                case SymbologyEnum.RSSEXP:    //RSS expanded
                    ProcessBarcodeEAN128OrDataMatrix(barcodeDefinition);
                    break;

                default:
                    // A custom-pattern match counts as complete on its own, even when the pattern
                    // has no barcode group.
                    ReadComplete = ProcessCustomBarcode(Barcode);
                    if (ReadComplete)
                        return;

                    // When no custom pattern matches, the whole scanned text becomes the product
                    // code with one unit.
                    Quantity = 1;
                    _productBarcode = Barcode;
                    Reference = "";
                    ReadComplete = true;
                    break;
            }
        }

        /// <summary>
        /// Must be called between items: it clears everything ProcessBarcode accumulates, including
        /// the symbology lock. The configuration flags, BarcodeDefinition and the temporary manager
        /// stay as they are.
        /// </summary>
        public void StartNewBarcode()
        {
            AllAppIdentifiers.Clear();
            Barcode = string.Empty;
            ReadComplete = false;
            EAN128AppIdentifiers.Clear();

            EAN128AttribValues.Clear();

            Batch = null;

            SerialNumber = null;

            Reference = string.Empty;

            // With Required, any unknown setting or no manager, Quantity stays null until a scan
            // supplies it.
            switch (EAN128Manager?.Processing.QtyRequirements)
            {
                case EAN128ProcessParameter.QtyAIRequirementsEnum.AssumeOneUnit:
                    Quantity = 1;
                    break;

                case EAN128ProcessParameter.QtyAIRequirementsEnum.AssumeZero:
                    Quantity = 0;
                    break;

                default:
                case EAN128ProcessParameter.QtyAIRequirementsEnum.Required:
                    Quantity = null;
                    break;
            }

            UnitPrice = null;
            LockPrUnit = false;
            LockQuantity = false;

            Symbology = null;

            ContainerSSCC = null;
            OnlySSCC = false;

            QtyRead = false;
            BatchRead = false;
            SerialNrRead = false;

            _productBarcode = string.Empty;
        }

        /// <summary>
        /// Takes precedence over the constructor's manager until ReleaseTemporaryEAN128Manager;
        /// StartNewBarcode does not release it.
        /// </summary>
        public void SetTemporaryEAN128Manager(EAN128Manager manager)
        {
            _temporaryEAN128Manager = manager;
        }

        public void ReleaseTemporaryEAN128Manager()
        {
            if (_temporaryEAN128Manager != null)
                _temporaryEAN128Manager = null;
        }

        /// <summary>
        /// The key is an attribute name as stored in EAN128AttribValues, that is a value of the
        /// manager's IaComplementary map, not a raw AI code. A missing key throws from the
        /// dictionary lookup outside the try block, and any parse failure is replaced by a general
        /// Exception naming the key.
        /// </summary>
        public DateTime ParseDateAIValue(String AI, ParseDateAIValueHints hints = ParseDateAIValueHints.noCheck)
        {
            string sDate = EAN128AttribValues[AI];
            try
            {
                return ParseDateValue(sDate, hints);
            }
            catch (Exception)
            {
                throw new Exception(string.Format("An error has occured while trying to parse the {0} value from the {1} AI.", 2, AI));
            }
        }

        /// <summary>
        /// Expects six digits in yyMMdd form, read with the invariant culture's two-digit-year
        /// rule.
        /// </summary>
        public static DateTime ParseDateValue(string value, ParseDateAIValueHints hints = ParseDateAIValueHints.noCheck)
        {
            bool lastDayOfMonth = false;

            // Example: a February value with day 00 is parsed as day 01, then moved one month
            // forward and one day back, giving the 28th or 29th.
            if (value.EndsWith("00"))
            {//if we have day 00, then we need the last day of month
                lastDayOfMonth = true;
                value = value.Substring(0, 4) + "01";   //set ay to first day of month
            }

            DateTime retVal = DateTime.ParseExact(value, "yyMMdd", CultureInfo.InvariantCulture);

            if (lastDayOfMonth)
                retVal = retVal.AddMonths(1).AddDays(-1);   //move to next month, back one day

            // A parsed date more than one year after today is taken to belong to the previous
            // century.
            if (hints == ParseDateAIValueHints.assumePastDate && retVal > DateTime.Today.AddYears(1))
                retVal = retVal.AddYears(-100);

            // Only years are compared here: a parsed year more than 20 below the current year is
            // moved forward by 100.
            if (hints == ParseDateAIValueHints.assumeFutureDate && retVal.Year < DateTime.Today.Year - 20)
                retVal = retVal.AddYears(100);   //20 is max life time for a pharma stuff

            return retVal;
        }

        /// <summary>
        /// True exactly for the three symbologies that ProcessBarcode sends to GS1 AI handling.
        /// </summary>
        public bool ParsedAsGs1_128 => Symbology == SymbologyEnum.DATAMATRIX || Symbology == SymbologyEnum.EAN128 || Symbology == SymbologyEnum.RSSEXP;

        private void ProcessBarcodeUPCA(string barcode)
        {
            Quantity = 1;
            _productBarcode = barcode;
            Reference = "";
            ReadComplete = true;
        }

        private void ProcessBarcodeEAN8(string barcode)
        {
            Quantity = 1;
            _productBarcode = barcode;
            Reference = "";
            ReadComplete = true;
        }

        private void ProcessBarcodeEAN13(string barcode)
        {
            bool instoreBarcodeFound = false;

            // Prefix groups are tested in weight, price, count order, and the first hit wins. All
            // three read the five digits at index 7 to 11, so the barcode needs at least 12
            // characters with digits there, or Substring or Convert throws. Example: digits 01250
            // give a quantity of 1.25.
            if (InstoreEanProcessing.VariableWeightPrefixes.Any(w => !string.IsNullOrEmpty(w) && barcode.StartsWith(w)))
            {
                var quantity = Convert.ToInt32(barcode.Substring(7, 5));
                Quantity = quantity / 1000m;
                LockQuantity = true;

                instoreBarcodeFound = true;
            }
            else if (InstoreEanProcessing.VariablePricePrefixes.Any(w => !string.IsNullOrEmpty(w) && barcode.StartsWith(w)))
            {
                // The same five digits are read as hundredths: 01250 gives a unit price of 12.50,
                // with quantity fixed at 1.
                var unitPrice = Convert.ToInt32(barcode.Substring(7, 5));
                Quantity = 1;
                UnitPrice = unitPrice / 100m;
                LockPrUnit = true;

                instoreBarcodeFound = true;
            }
            else if (InstoreEanProcessing.VariableQtyPrefixes.Any(w => !string.IsNullOrEmpty(w) && barcode.StartsWith(w)))
            {
                // Read as a whole count; a count of zero leaves the quantity editable.
                var quantity = Convert.ToInt32(barcode.Substring(7, 5));
                Quantity = quantity;
                LockQuantity = quantity > 0;

                instoreBarcodeFound = true;
            }

            if (instoreBarcodeFound)
            {
                if (LookForInstoreBarcodePrefix)
                    _productBarcode = barcode.Substring(0, 7);
                else
                    _productBarcode = Helper.GetInStoreBarcode(barcode);

                // Without UsePLUFromInstoreBarcodes, Reference keeps whatever it held before this
                // scan.
                if (UsePLUFromInstoreBarcodes)
                    Reference = Helper.GetInStoreBarcodePLU(barcode, RemoveLeftZerosFromPLU);
            }
            else
            {
                Quantity = 1;
                _productBarcode = barcode;
                Reference = "";
            }

            ReadComplete = true;
        }

        private void ProcessBarcodeEAN128OrDataMatrix(ProductBarcodeDefinition barcodeDefinition)
        {
            const int unitQty = 1;//serial number ean128s always have Qty=1
            var appIdentifierDictionary = barcodeDefinition.AiList;

            // Every scan's AIs are merged into AllAppIdentifiers, with later values overwriting
            // earlier ones, even when the item is already complete.
            foreach (var kv in appIdentifierDictionary)
            {
                if (AllAppIdentifiers.ContainsKey(kv.Key))
                    AllAppIdentifiers[kv.Key] = kv.Value;
                else
                    AllAppIdentifiers.Add(kv.Key, kv.Value);
            }

            // AI 00 records the container SSCC. A scan counts as SSCC-only when AI 00 is its only
            // AI and no earlier scan has contributed AIs; it then completes at once and skips
            // product handling.
            if (appIdentifierDictionary.ContainsKey("00"))
            {
                ContainerSSCC = barcodeDefinition.GetEAN128AI("00");
                if (appIdentifierDictionary.Count() == 1 && !EAN128AppIdentifiers.Any())
                {
                    OnlySSCC = true;
                    ReadComplete = true;
                }
            }
            // Once ReadComplete is true, later scans for this item add nothing beyond
            // AllAppIdentifiers and the SSCC.
            if (!ReadComplete)
            {
                // The GTIN comes from AI 01, otherwise from AI 02; when neither is present, the
                // code from an earlier scan is kept.
                if (appIdentifierDictionary.ContainsKey("01"))
                    _productBarcode = barcodeDefinition.GetEAN128AI("01");
                else if (appIdentifierDictionary.ContainsKey("02"))
                    _productBarcode = barcodeDefinition.GetEAN128AI("02");

                if (EAN128Manager != null)
                {
                    // QtyRead is cleared only when no quantity AIs are configured; if they are
                    // configured but absent from this scan, it keeps its earlier value.
                    if (EAN128Manager.Processing.IaQty.Any())
                    {
                        // The first configured quantity AI found in this scan wins. Example: a
                        // value of 1500 with multiplier 1 and divider 1000 gives 1.5.
                        foreach (var iaQty in EAN128Manager.Processing.IaQty)
                        {
                            if (appIdentifierDictionary.ContainsKey(iaQty.IA))
                            {
                                QtyRead = true;
                                Quantity = barcodeDefinition.GetEAN128AiDecimal(iaQty.IA) * iaQty.Multiplier / iaQty.Divider;
                                LockQuantity = !EAN128Manager.Processing.QtyEditable;
                                break;
                            }
                        }
                    }
                    else
                        QtyRead = false;

                    if (EAN128Manager.Processing.IaBatch != null && EAN128Manager.Processing.IaBatch.Any())
                    {
                        foreach (var ia in EAN128Manager.Processing.IaBatch)
                        {
                            if (appIdentifierDictionary.ContainsKey(ia))
                            {
                                BatchRead = true;
                                Batch = barcodeDefinition.GetEAN128AI(ia);
                                break;
                            }
                        }
                    }
                    else
                        BatchRead = false;

                    // Runs after the quantity step, so a serial number forces Quantity to 1 even
                    // when a quantity AI was read.
                    if (EAN128Manager.Processing.IaSerialNumber != null && EAN128Manager.Processing.IaSerialNumber.Any())
                    {
                        foreach (var ia in EAN128Manager.Processing.IaSerialNumber)
                        {
                            if (appIdentifierDictionary.ContainsKey(ia))
                            {
                                SerialNrRead = true;
                                SerialNumber = barcodeDefinition.GetEAN128AI(ia);
                                QtyRead = true;
                                Quantity = unitQty;
                                break;
                            }
                        }
                    }
                    else
                        SerialNrRead = false;
                }

                // EAN128AppIdentifiers accumulates across the item's scans; AIs listed in
                // IaComplementary are also copied under their mapped attribute name, which is the
                // key ParseDateAIValue looks up.
                foreach (var kv in appIdentifierDictionary)
                {
                    if (EAN128AppIdentifiers.ContainsKey(kv.Key))
                        EAN128AppIdentifiers[kv.Key] = kv.Value;
                    else
                        EAN128AppIdentifiers.Add(kv.Key, kv.Value);

                    if (EAN128Manager != null && EAN128Manager.Processing.IaComplementary.ContainsKey(kv.Key))
                    {
                        if (EAN128AttribValues.ContainsKey(EAN128Manager.Processing.IaComplementary[kv.Key]))
                            EAN128AttribValues[EAN128Manager.Processing.IaComplementary[kv.Key]] = kv.Value;
                        else
                            EAN128AttribValues.Add(EAN128Manager.Processing.IaComplementary[kv.Key], kv.Value);
                    }
                }

                // Completion rules, in order: a product code is needed, and with no manager that
                // alone suffices. Otherwise a required SSCC must have been seen, and every
                // distinct name in RequiredAIs must be covered.
                if (string.IsNullOrEmpty(_productBarcode))
                    ReadComplete = false;
                else if (EAN128Manager == null)
                    ReadComplete = true;
                else if (EAN128Manager.Processing.RequireSSCC && string.IsNullOrEmpty(ContainerSSCC))
                    ReadComplete = false;
                else
                {
                    // RequiredAIs maps an AI to a name, and any AI mapped to a name satisfies it.
                    // Example: with 17 and 7003 mapped to one name and 10 to another, AIs 01, 10
                    // and 7003 complete the read, while 01 and 17 alone do not.
                    var aiNames = EAN128Manager.Processing.RequiredAIs.Values.Distinct().ToList();

                    foreach (var kv in EAN128AppIdentifiers)
                    {
                        if (EAN128Manager.Processing.RequiredAIs.Keys.Contains(kv.Key))
                        {
                            var name = EAN128Manager.Processing.RequiredAIs[kv.Key];
                            if (aiNames.Contains(name))
                                aiNames.Remove(name);
                        }
                    }
                    ReadComplete = aiNames.Count == 0;
                }
            }
        }

        private bool ProcessCustomBarcode(string barcode)
        {
            var barcodeRead = false;

            if (CustomBarcodesRegEx != null)
            {
                var match = CustomBarcodesRegEx.Match(barcode);
                // The named groups product, barcode, qty, batch and serialnr are all optional; a
                // group that is missing from the pattern or did not match yields an empty value
                // and is skipped.
                if (match.Success)
                {
                    if (match.Groups["product"].Value != "")
                        Reference = match.Groups["product"].Value;
                    // If no barcode group matched, _productBarcode keeps its previous value, which
                    // is empty after StartNewBarcode.
                    if (match.Groups["barcode"].Value != "")
                        _productBarcode = match.Groups["barcode"].Value;

                    if (match.Groups["qty"].Value != "")
                    {
                        // Parsed with the invariant culture, so a point, not a comma, separates
                        // decimals; text that is not a number throws.
                        Quantity = Convert.ToDecimal(match.Groups["qty"].Value, CultureInfo.InvariantCulture);
                        QtyRead = true;
                    }
                    else
                        Quantity = 1;

                    if (match.Groups["batch"].Value != "")
                    {
                        Batch = match.Groups["batch"].Value;
                        BatchRead = true;
                    }

                    if (match.Groups["serialnr"].Value != "")
                    {
                        SerialNumber = match.Groups["serialnr"].Value;
                        SerialNrRead = true;
                    }

                    barcodeRead = true;
                }
            }

            return barcodeRead;
        }
    }
}
