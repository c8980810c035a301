/*
 * Parses GS1-128 (EAN-128) barcode text into Application Identifier (AI) fields and computes
 * EAN/GTIN check digits. ParseEAN128 reads the text one field at a time. For each field it looks
 * for the first entry in the static _allAIs table whose code begins the remaining text, then uses
 * that entry's kind and lengths to cut out the value. GetAiDefinition and GetAiDefinitions map AI
 * codes, or a parsed dictionary, back to entries of the same table. The in-store helpers take a
 * 13-digit code apart with one regex: one rebuilds it with its info digits zeroed and a fresh
 * check digit, the other extracts its PLU.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace JalvaNex.Plugins.Barcode.ProductBarcodes
{
    /// <summary>
    /// Holds only static members. The regex patterns and both AI tables are built once when the
    /// type is first used and are only read afterwards.
    /// </summary>
    public static class Helper
    {
        /// <summary>
        /// ASCII 29 (group separator) ends a variable-length field. ParseEAN128 strips one leading
        /// separator before each match attempt and uses IndexOf on this character to find where a
        /// variable-length value ends.
        /// </summary>
        internal const char C_FNC1 = (char)29;


        /// <summary>
        /// Splits a 13-digit code into 2 prefix digits, 5 PLU digits, 5 info digits and 1 check
        /// digit. If the input does not match, Regex.Replace returns it unchanged, and the in-store
        /// helpers then work on the raw text.
        /// </summary>
        static string _ean13BarcodeRegex = @"^(?<prefix>\d{2})(?<plu>\d{5})(?<info>\d{5})(?<check>\d{1})$";
        /// <summary>
        /// Keeps the prefix and PLU, writes zeros over the five info digits and drops the check
        /// digit. The result has 12 digits, which is the length CalculateEan13ChecksumDigit needs
        /// to append a new check digit.
        /// </summary>
        static string _ean13BarcodeInfoReplace = @"${prefix}${plu}00000";
        /// <summary>
        /// Reduces the match to the five PLU digits. GetInStoreBarcodePLU also uses it as the
        /// replacement for _barcodePLURegex, which works because both patterns name their group
        /// plu.
        /// </summary>
        static string _ean13BarcodePLU = @"${plu}";

        /// <summary>
        /// Removes leading zeros but always keeps at least one digit. "00123" becomes "123".
        /// "00000" becomes "0", because \d{1,5} needs one digit, so the greedy 0* gives one zero
        /// back. Text that still has more than five digits after its leading zeros does not match
        /// and is left unchanged.
        /// </summary>
        static string _barcodePLURegex = @"^0*(?<plu>\d{1,5})$";


        /// <summary>
        /// ParseEAN128 scans this table in order and takes the first code that begins the text. No
        /// code here is a prefix of another (for example, 30 and 310 differ in their second digit).
        /// So at most one entry can match a given text, and the order does not change the result.
        /// </summary>
        static List<AiDefinition> _allAIs = new List<AiDefinition>
        {
            AiDefinition.GetFixedLenghtAI("00", "Serial Shipping Container Code (SSCC)", 18),
            AiDefinition.GetFixedLenghtAI("01", "Global Trade Item Number (GTIN)", 14),
            AiDefinition.GetFixedLenghtAI("02", "GTIN of Contained Trade Items", 14),
            AiDefinition.GetDelimitedAI("10", "Batch or Lot Number", 1, 20),
            AiDefinition.GetDateAI("11", "Production Date (YYMMDD)"),
            AiDefinition.GetDateAI("12", "Date Due (YYMMDD)"),
            AiDefinition.GetDateAI("13", "Packaging Date (YYMMDD)"),
            AiDefinition.GetDateAI("15", "Best Before Date (YYMMDD)"),
            AiDefinition.GetDateAI("16", "Sell by Date (YYMMDD)"),
            AiDefinition.GetDateAI("17", "Expiration Date (YYMMDD)"),
            AiDefinition.GetFixedLenghtAI("20", "Product variant", 2),
            AiDefinition.GetDelimitedAI("21", "Serial number", 1, 20),
            AiDefinition.GetDelimitedAI("22", "Secondary Data for Specific Health Industry Products (obsolete)", 1, 29),
            AiDefinition.GetDynamicLenghtAI("23", "Batch number (obsolete)", 1, 19),
            AiDefinition.GetDelimitedAI("240", "Additional Item Identification", 1, 30),
            AiDefinition.GetDelimitedAI("241", "Customer Part Number.", 1, 30),
            AiDefinition.GetDelimitedAI("242", "Made-to-Order Variation number.", 1, 6),
            AiDefinition.GetDelimitedAI("243", "Packaging component number", 1, 20),
            AiDefinition.GetDelimitedAI("250", "Secondary Serial Number.", 1, 30),
            AiDefinition.GetDelimitedAI("251", "Reference to Source Entity.", 1, 30),
            AiDefinition.GetDelimitedAI("253", "Global Document Type Identifier (GDTI)", 12, 30),
            AiDefinition.GetDelimitedAI("254", "GLN Extension Component", 1, 20),
            AiDefinition.GetDelimitedAI("255", "Global Coupon Number (GCN)", 13, 25),
            AiDefinition.GetDelimitedAI("30", "Count of Items (Variable measure trade item).", 1, 8 ),
            AiDefinition.GetDecimalQuantityAI("310", "Net Weight, Kilograms (Variable measure trade item)", 6 ),
            AiDefinition.GetDecimalQuantityAI("311", "Length of First Dimension, Metres (Variable measure trade item)", 6 ),
            AiDefinition.GetDecimalQuantityAI("312", "Width, Diameter, or Second Dimension, Metres (Variable measure trade item)", 6 ),
            AiDefinition.GetDecimalQuantityAI("313", "Depth, Thickness, Height, or Third Dimension, Metres (Variable measure trade item)", 6 ),
            AiDefinition.GetDecimalQuantityAI("314", "Area, Square Metres (Variable measure trade item)", 6 ),
            AiDefinition.GetDecimalQuantityAI("315", "Net Volume, Litres (Variable measure trade item)", 6 ),
            AiDefinition.GetDecimalQuantityAI("316", "Net Volume, Cubic Metres (Variable measure trade item)", 6 ),
            AiDefinition.GetDecimalQuantityAI("320", "Net Weight, Pounds (Variable measure trade item).", 6 ),
            AiDefinition.GetDecimalQuantityAI("321", "Length or First Dimension, Inches (Variable measure trade item).", 6 ),
            AiDefinition.GetDecimalQuantityAI("322", "Length or First Dimension, Feet (Variable measure trade item).", 6 ),
            AiDefinition.GetDecimalQuantityAI("323", "Length or First Dimension, Yards (Variable measure trade item).", 6 ),
            AiDefinition.GetDecimalQuantityAI("324", "Width, Diameter, or Second Dimension, Inches (Variable measure trade item)", 6 ),
            AiDefinition.GetDecimalQuantityAI("325", "Width, Diameter or Second Dimension, Feet (Variable measure trade item).", 6 ),
            AiDefinition.GetDecimalQuantityAI("326", "Width, Diameter or Second Dimension, Yards (Variable measure trade item).*", 6 ),
            AiDefinition.GetDecimalQuantityAI("327", "Depth, Thickness, Height or Third Dimension, Inches (Variable measure trade item).", 6 ),
            AiDefinition.GetDecimalQuantityAI("328", "Depth, Thickness, Height or Third Dimension, Feet (Variable measure trade item).", 6 ),
            AiDefinition.GetDecimalQuantityAI("329", "Depth, Thickness, Height or Third Dimension, Yards (Variable measure trade item).", 6 ),
            AiDefinition.GetDecimalQuantityAI("330", "Logistic Weight, Kilograms.", 6 ),
            AiDefinition.GetDecimalQuantityAI("331", "Length or First Dimension, Metres.", 6 ),
            AiDefinition.GetDecimalQuantityAI("332", "Width, Diameter, or Second Dimension, Metres.", 6 ),
            AiDefinition.GetDecimalQuantityAI("333", "Depth, Thickness, Height or Third Dimension, Metres.", 6 ),
            AiDefinition.GetDecimalQuantityAI("334", "Area, Square Metres.", 6 ),
            AiDefinition.GetDecimalQuantityAI("335", "Logistic Volume, Litres.", 6 ),
            AiDefinition.GetDecimalQuantityAI("336", "Logistic Volume, Cubic Metres.", 6 ),
            AiDefinition.GetDecimalQuantityAI("337", "Kilograms Per Square Metres.", 6 ),
            AiDefinition.GetDecimalQuantityAI("340", "Logistic Weight, Pounds.", 6 ),
            AiDefinition.GetDecimalQuantityAI("341", "Length of First Dimension, Inches.", 6 ),
            AiDefinition.GetDecimalQuantityAI("342", "Length of First Dimension, Feet.", 6 ),
            AiDefinition.GetDecimalQuantityAI("343", "Length of First Dimension, Yards.", 6 ),
            AiDefinition.GetDecimalQuantityAI("344", "Width, Diameter, or Second Dimension, Inches.", 6 ),
            AiDefinition.GetDecimalQuantityAI("345", "Width, Diameter, or Second Dimension, Feet.", 6 ),
            AiDefinition.GetDecimalQuantityAI("346", "Width, Diameter, or Second Dimension, Yards.", 6 ),
            AiDefinition.GetDecimalQuantityAI("347", "Depth, Thickness, Height, or Third Dimension, Inches.", 6 ),
            AiDefinition.GetDecimalQuantityAI("348", "Depth, Thickness, Height, or Third Dimension, Feet.", 6 ),
            AiDefinition.GetDecimalQuantityAI("349", "Depth, Thickness, Height, or Third Dimension, Yards.", 6 ),
            AiDefinition.GetDecimalQuantityAI("350", "Area, Square Inches. (Variable measure trade item)", 6 ),
            AiDefinition.GetDecimalQuantityAI("351", "Area, Square Feet. (Variable measure trade item)", 6 ),
            AiDefinition.GetDecimalQuantityAI("352", "Area, Square Yards. (Variable measure trade item)", 6 ),
            AiDefinition.GetDecimalQuantityAI("353", "Area, Square Inches.", 6 ),
            AiDefinition.GetDecimalQuantityAI("354", "Area, Square Feet.", 6 ),
            AiDefinition.GetDecimalQuantityAI("355", "Area, Square Yards.", 6 ),
            AiDefinition.GetDecimalQuantityAI("356", "Net Weight, Troy Ounces. (Variable measure trade item)", 6 ),
            AiDefinition.GetDecimalQuantityAI("357", "Net Weight (or volume), Ounces (Variable measure trade item)", 6 ),
            AiDefinition.GetDecimalQuantityAI("360", "Net Volume, Quarts. (Variable measure trade item)", 6 ),
            AiDefinition.GetDecimalQuantityAI("361", "Net Volume, Gallons U.S. (Variable measure trade item)", 6 ),
            AiDefinition.GetDecimalQuantityAI("362", "Logistic Volume, Quarts.", 6 ),
            AiDefinition.GetDecimalQuantityAI("363", "Logistic Volume, Gallons U.S.", 6 ),
            AiDefinition.GetDecimalQuantityAI("364", "Net Volume, Cubic Inches (Variable measure trade item)", 6 ),
            AiDefinition.GetDecimalQuantityAI("365", "Net Volume, Cubic Feet (Variable measure trade item)", 6 ),
            AiDefinition.GetDecimalQuantityAI("366", "Net Volume, Cubic Yards (Variable measure trade item)", 6 ),
            AiDefinition.GetDecimalQuantityAI("367", "Logistic Volume, Cubic Inches", 6 ),
            AiDefinition.GetDecimalQuantityAI("368", "Logistic Volume, Cubic Feet", 6 ),
            AiDefinition.GetDecimalQuantityAI("369", "Logistic Volume, Cubic Yards", 6 ),
            AiDefinition.GetDelimitedAI("37", "Count of Trade Items", 1, 8 ),
            AiDefinition.GetDecimalQuantityAI("390", "Applicable amount payable or Coupon value, Local currency.", 1, 15 ),
            AiDefinition.GetDecimalQuantityAI("391", "Applicable amount payable with ISO Currency Code.", 4, 18 ),
            AiDefinition.GetDecimalQuantityAI("392", "Applicable amount payable, Single Monetary area. (Variable measure trade item)", 7, 21 ),
            AiDefinition.GetDecimalQuantityAI("393", "Applicable amount payable With ISO Currency Code. (Variable measure trade item)", 10, 24 ),
            AiDefinition.GetDecimalQuantityAI("394", "Percentage discount of a Coupon", 4 ),
            AiDefinition.GetDelimitedAI("400", "Customer's Purchase Order Number.", 1, 30 ),
            AiDefinition.GetDelimitedAI("401", "Global Identification Number for Consignment (GINC).", 1, 30 ),
            AiDefinition.GetDelimitedAI("402", "Global Shipment Identification Number (GSIN).", 16, 17 ),
            AiDefinition.GetDelimitedAI("403", "Routing Code.", 1, 30 ),
            AiDefinition.GetDelimitedAI("410", "Ship To - Deliver To Global Location Number.", 12, 13),
            AiDefinition.GetDelimitedAI("411", "Bill To - Invoice to Global Location Number.", 12, 13),
            AiDefinition.GetDelimitedAI("412", "Purchased From Global Location Number.", 12, 13),
            AiDefinition.GetDelimitedAI("413", "Ship For - Deliver For - Forward To Global Location Number.", 12, 13),
            AiDefinition.GetDelimitedAI("414", "Identification of a Physical Location - Global Location Number.", 12, 13),
            AiDefinition.GetDelimitedAI("415", "Global Location Number of the Invoicing Party.", 12, 13),
            AiDefinition.GetDelimitedAI("420", "Ship To - Deliver To Postal Code Within a Single Postal Authority.", 1, 20 ),
            AiDefinition.GetDelimitedAI("421", "Ship To - Deliver To Postal Code With ISO Country Code.", 4, 13 ),
            AiDefinition.GetFixedLenghtAI("422", "Country of Origin of a Trade Item.", 3 ),
            AiDefinition.GetDelimitedAI("423", "Country of Initial Processing.", 3, 15 ),
            AiDefinition.GetFixedLenghtAI("424", "Country of Processing.", 3 ),
            AiDefinition.GetFixedLenghtAI("425", "Country of Disassembly.", 3 ),
            AiDefinition.GetFixedLenghtAI("426", "Country Covering Full Process Chain.", 3 ),
            AiDefinition.GetDelimitedAI("427", "Country subdivision Of origin", 1, 3 ),
            AiDefinition.GetDelimitedAI("7001", "NATO Stock Number (NSN).", 13, 13 ),
            AiDefinition.GetDelimitedAI("7002", "UN/ECE Meat Carcasses and Cuts Classification.", 1, 30 ),
            AiDefinition.GetDateTimeAI("7003", "Expiration Date and Time."),
            AiDefinition.GetDelimitedAI("7004", "Active potency", 1, 4 ),
            AiDefinition.GetDelimitedAI("7005", "Catch area", 1, 12 ),
            AiDefinition.GetDateAI("7006", "First freeze date" ),
            AiDefinition.GetDelimitedAI("7007", "Harvest date", 6, 12 ),
            AiDefinition.GetDelimitedAI("7008", "Species for fishery purposes", 1, 3 ),
            AiDefinition.GetDelimitedAI("7009", "Fishing gear type", 1, 10 ),
            AiDefinition.GetDelimitedAI("7010", "Production method", 1, 2 ),
            AiDefinition.GetDelimitedAI("7030", "Number of Processor with ISO Country Code.", 4, 30 ),
            AiDefinition.GetDelimitedAI("7031", "Number of 1st Processor with ISO Country Code.", 4, 30 ),
            AiDefinition.GetDelimitedAI("7032", "Number of 2nd Processor with ISO Country Code.", 4, 30 ),
            AiDefinition.GetDelimitedAI("7033", "Number of 3rd Processor with ISO Country Code. (Cutting hall)", 4, 30 ),
            AiDefinition.GetDelimitedAI("7034", "Number of 4th Processor with ISO Country Code. (Cutting hall)", 4, 30 ),
            AiDefinition.GetDelimitedAI("7035", "Number of 5th Processor with ISO Country Code. (Cutting hall)", 4, 30 ),
            AiDefinition.GetDelimitedAI("7036", "Number of 6th Processor with ISO Country Code. (Cutting hall)", 4, 30 ),
            AiDefinition.GetDelimitedAI("7037", "Number of 7th Processor with ISO Country Code. (Cutting hall)", 4, 30 ),
            AiDefinition.GetDelimitedAI("7038", "Number of 8th Processor with ISO Country Code. (Slaughterhouse)", 4, 30 ),
            AiDefinition.GetDelimitedAI("7039", "Number of 9th Processor with ISO Country Code. (Slaughterhouse)", 4, 30 ),
            AiDefinition.GetDelimitedAI("710", "National Healthcare Reimbursement Number (NHRN) - Germany PZN", 1, 20 ),
            AiDefinition.GetDelimitedAI("711", "National Healthcare Reimbursement Number (NHRN) - France CIP", 1, 20 ),
            AiDefinition.GetDelimitedAI("712", "National Healthcare Reimbursement Number (NHRN) - Spain CN", 1, 20 ),
            AiDefinition.GetDelimitedAI("713", "National Healthcare Reimbursement Number (NHRN) - Brazil DRN", 1, 20 ),
            AiDefinition.GetFixedLenghtAI("8001", "Roll Products ( Width, Length, Core Diameter, Direction, Splices ).", 14),
            AiDefinition.GetDelimitedAI("8002", "Cellular Mobile Telephone identifier", 1, 20 ),
            AiDefinition.GetDelimitedAI("8003", "Global Returnable Asset Identifier (GRAI)", 14, 30 ),
            AiDefinition.GetDelimitedAI("8004", "Global Individual Asset Identifier (GIAI)", 1, 30 ),
            AiDefinition.GetFixedLenghtAI("8005", "Price Per Unit of Measure.", 6 ),
            AiDefinition.GetFixedLenghtAI("8006", "Identification of the Components of a Trade Item.", 18 ),
            AiDefinition.GetDelimitedAI("8007", "International Bank Account Number (IBAN).", 1, 34 ),
            AiDefinition.GetDelimitedAI("8008", "Date and Time of Production.", 8, 12 ),
            AiDefinition.GetDelimitedAI("8010", "Component / Part Identifier (CPID)", 1, 30 ),
            AiDefinition.GetDelimitedAI("8011", "Component / Part Identifier serial number (CPID SERIAL)", 1, 12 ),
            AiDefinition.GetDelimitedAI("8012", "Software version", 1, 20 ),
            AiDefinition.GetFixedLenghtAI("8017", "Global Service Relation Number to identify the relationship between an organization offering services and the provider of services", 18 ),
            AiDefinition.GetFixedLenghtAI("8018", "Global Service Relation Number to identify the relationship between an organization offering services and the recipient of services", 18 ),
            AiDefinition.GetDelimitedAI("8019", "Service Relation Instance Number (SRIN)", 1, 10 ),
            AiDefinition.GetDelimitedAI("8020", "Payment Slip Reference number.", 1, 25 ),
            AiDefinition.GetDelimitedAI("8110", "Coupon code identification for use in North America", 1, 70 ),
            AiDefinition.GetFixedLenghtAI("8111", "Loyalty points of a coupon", 4 ),
            AiDefinition.GetDelimitedAI("8200","Extended Packaging URL",   1, 70 ),
            AiDefinition.GetDelimitedAI("90", "Information Mutually Agreed Between Trading Partners", 1, 30 ),
            AiDefinition.GetDelimitedAI("91", "Company Internal Information.", 1, 30 ),
            AiDefinition.GetDelimitedAI("92", "Company Internal Information.", 1, 30 ),
            AiDefinition.GetDelimitedAI("93", "Company Internal Information.", 1, 30 ),
            AiDefinition.GetDelimitedAI("94", "Company Internal Information.", 1, 30 ),
            AiDefinition.GetDelimitedAI("95", "Company Internal Information.", 1, 30 ),
            AiDefinition.GetDelimitedAI("96", "Company Internal Information.", 1, 30 ),
            AiDefinition.GetDelimitedAI("97", "Company Internal Information.", 1, 30 ),
            AiDefinition.GetDelimitedAI("98", "Company Internal Information.", 1, 30 ),
            AiDefinition.GetDelimitedAI("99", "Company Internal Information.", 1, 30 )
        };

        /// <summary>
        /// Returns a dictionary with: AI, value.
        /// </summary>
        public static Dictionary<string, string> ParseEAN128(string barcode)
        {
            // Maps each AI code to its value, so every code appears at most once in the result.
            var ailist = new Dictionary<string, string>();
            // Holds the AI being parsed, so the wrapping exception can name it. It stays null if
            // the failure happens before any AI matched.
            string process = null;

            try
            {
                // Each pass of this loop consumes at most one field. The loop ends when the text
                // is used up or when a whole pass consumed nothing.
                while (!string.IsNullOrEmpty(barcode))
                {
                    // Snapshot of the remaining text, compared after the scan to see whether this
                    // pass made progress.
                    var remAI = barcode;
                    foreach (var ai in _allAIs)
                    {
                        var key = ai.AI;
                        // A code already parsed is skipped. No other code shares its prefix, so a
                        // repeated AI matches nothing, and parsing stops there with only the
                        // earlier fields returned.
                        if ( ailist.ContainsKey( key ) )
                            continue;

                        // The text can already be empty here, after a separator was stripped
                        // during an earlier iteration of this scan.
                        if (string.IsNullOrEmpty(barcode))
                        {
                            break;
                        }
                        // Separators left after fixed-length and decimal-quantity fields are
                        // removed here. Delimited fields skip their own separator when the text is
                        // advanced.
                        if (barcode[0] == C_FNC1) { barcode = barcode.Substring(1); }
                        // Guards text that consisted of nothing but the separator, so the
                        // StartsWith and index calls below always see at least one character.
                        if (string.IsNullOrEmpty(barcode))
                        {
                            break;
                        }

                        if (barcode.StartsWith(key))
                        {
                            // Recorded before the value is cut, so a failure inside this field's
                            // handling is reported with its AI.
                            process = $"AI: {key}";
                            // Shared by all branches. decimals counts extra characters to skip
                            // after the value, decimalQuantityOffset is the number of digits after
                            // the decimal point to insert, and length and startOffset locate the
                            // value within the remaining text.
                            var length = 0;
                            var startOffset = 0;
                            var decimals = 0;
                            int decimalQuantityOffset = 0;
                            switch (ai.AiKind)
                            {
                                // The digit after the AI gives how many of the value's digits
                                // follow the decimal point. A non-digit there makes
                                // Convert.ToInt32 throw, and the catch below wraps that error.
                                case AiDefinition.AiKindEnum.DecimalQuantity: // decimal format (+ unit of measure)
                                    {
                                        // Pattern matchin:
                                        // 3: it's a quantity
                                        // 1: decimals specifier
                                        // 6: length
                                        decimalQuantityOffset = Convert.ToInt32(barcode.Substring(key.Length, 1));
                                        // The value starts after the AI and that single
                                        // decimal-position digit. For "3102000150" the AI is
                                        // "310", the decimal digit is 2, and the value starts at
                                        // index 4.
                                        startOffset = key.Length + 1;
                                        if (ai.Length > 0)
                                        {
                                            // With a definition Length of 6, the example above
                                            // takes "000150".
                                            length = ai.Length;
                                        }
                                        else
                                        {
                                            // Without a fixed length, the value runs to the next
                                            // separator or to the end of the text. Then
                                            // startOffset is subtracted, so length counts only
                                            // value characters. The separator itself is left in
                                            // the text and stripped on the next pass.
                                            length = barcode.IndexOf(C_FNC1);
                                            if (length < 0) length = barcode.Length;
                                            length -= startOffset;
                                        }
                                        break;
                                    }
                                // The single digit after the AI is the value length. For
                                // "235ABCDE" that gives length 5, startOffset 3 and the value
                                // "ABCDE".
                                case AiDefinition.AiKindEnum.DynamicLength:
                                    {
                                        //Pattern matching:
                                        // 2: AI
                                        // 6 Length (fixed)
                                        // whatever
                                        length = Convert.ToInt32(barcode.Substring(key.Length, 1));
                                        startOffset = key.Length + 1;
                                        break;
                                    }
                                case AiDefinition.AiKindEnum.Delimited:
                                    {
                                        //Pattern matching:
                                        // 2: AI
                                        // x: VALUE
                                        // 1: DELIMITED / FNC1

                                        length = barcode.IndexOf(C_FNC1);
                                        // The value runs to the first separator, or to the end of
                                        // the text if none is left. For "10ABC" + separator +
                                        // "17...", IndexOf returns 5, so the length is 5 - 2 = 3
                                        // and the value is "ABC".
                                        if (length < 0)
                                        {
                                            length = barcode.Length;
                                        }
                                        startOffset = key.Length;
                                        length -= startOffset;
                                        // Makes the advance step skip the separator too. In the
                                        // example above the remaining text then starts at index 2
                                        // + 3 + 1 = 6, at "17...".
                                        decimals = 1;
                                        break;
                                    }
                                // Every other kind is a fixed-length field whose value follows the
                                // AI directly, with the length taken from the definition.
                                default:
                                    {
                                        //Pattern matching:
                                        // 2: AI
                                        // 6: Length (fixed)
                                        length = ai.Length;
                                        startOffset = key.Length;
                                        break;
                                    }
                            }
                            // A definition with a positive Length needs exactly that many
                            // characters. This catches a dynamic-length digit or a delimited span
                            // that disagrees with it.
                            if (ai.Length > 0)
                            {
                                if (length != ai.Length)
                                    throw new Exception("Invalid length");
                            }
                            // The range check applies only when MinLength is below MaxLength. A
                            // definition with equal bounds is checked only by the Length test
                            // above.
                            if (ai.MinLength < ai.MaxLength)
                            {
                                if (length < ai.MinLength || length > ai.MaxLength)
                                    throw new Exception("Invalid length");
                            }
                            // Substring throws if the text is shorter than startOffset + length,
                            // for example a truncated fixed-length field. The catch wraps that
                            // error. Trim removes surrounding white space from the value.
                            var value = barcode.Substring(startOffset, length).Trim();
                            if (decimalQuantityOffset > 0)
                            {
                                // Counts decimal places from the right: "000150" with offset 2
                                // becomes "0001.50". An offset larger than the value length makes
                                // Insert throw, which the catch wraps.
                                value = value.Insert(value.Length - decimalQuantityOffset, ".");
                            }
                            ailist.Add(key, value);
                            // Cuts off the AI, the value and any skipped separator. When nothing
                            // would be left, it sets the text to empty instead of calling
                            // Substring at or past the end.
                            barcode = startOffset + length + decimals < barcode.Length ? barcode.Substring(startOffset + length + decimals) : "";
                            // Leaves the scan after one field, so the next pass of the while loop
                            // starts again at the top of the table.
                            break;
                        }
                    }
                    // No code matched, so the rest of the text is dropped without an error and the
                    // fields parsed so far are returned.
                    if (barcode == remAI)
                        break;
                }
                // A null or empty input skips the loop entirely and returns an empty dictionary.
                return ailist;
            }
            catch (Exception ex)
            {
                // The message shows the text that was left when the failure happened, not the
                // original input. Any exception from parsing, including the length checks, reaches
                // the caller in this wrapped form.
                throw new Exception($"An error occured while processing the AI { process } from the barcode '{ barcode }'", ex );
            }
        }

        /// <summary>
        /// Finds the definition for an AI code. An exact code match comes first. Failing that, a
        /// decimal-quantity definition whose code begins the given text is returned, so "3103"
        /// resolves to the "310" entry. Anything else returns null.
        /// </summary>
        public static AiDefinition GetAiDefinition( string ai )
        {
            var aiDef = _allAIs.SingleOrDefault( w => w.AI == ai );
            if ( aiDef != null )
                return aiDef;
            // No code in the table is a prefix of another, so at most one entry starts the text
            // and SingleOrDefault does not meet several matches.
            aiDef = _allAIs.SingleOrDefault( w => ai.StartsWith(w.AI) );
            // A prefix match counts only for decimal-quantity kinds, where the extra digit is the
            // decimal position. For example, "0112" does not resolve to "01".
            if ( aiDef != null && aiDef.AiKind == AiDefinition.AiKindEnum.DecimalQuantity )
                return aiDef;
            return null;
        }

        /// <summary>
        /// Parses the text with ParseEAN128 and pairs each field with its definition. Parse errors
        /// come out as the wrapped exception from ParseEAN128.
        /// </summary>
        public static List<KeyValuePair<AiDefinition, string>> GetBarcodeAiDefinitions(string barcode)
        {
            return GetAiDefinitions( ParseEAN128( barcode ) );
        }

        public static List<KeyValuePair<AiDefinition, string>> GetAiDefinitions( Dictionary<string, string> ailist )
        {
            // Inner join on the exact AI code. Keys with no identical code in the table, such as
            // "3102", are left out of the result. Keys produced by ParseEAN128 come from the
            // table, so all of them find a pair.
            return ( from aiItem in ailist
                     join aiDef in _allAIs on aiItem.Key equals aiDef.AI
                     select new KeyValuePair<AiDefinition, string>( aiDef, aiItem.Value )).ToList();
        }

        /// <summary>
        /// Returns the input's leading digits with a freshly computed check digit appended, or ""
        /// when the length is not supported.
        /// </summary>
        public static string CalculateEan13ChecksumDigit(string barcode)
        {
            // Anything other than 7 to 14 ASCII-range digits returns "" immediately.
            if (!Regex.IsMatch(barcode, @"^\d{7,14}$"))
                return "";

            // Of the lengths that pass the regex, 9, 10 and 11 reach the default case and return
            // "".
            switch (barcode.Length)
            {
                case 7:
                case 8:
                case 12:
                case 13:
                case 14:
                    {
                        // Keeps the payload digits without any check digit. 7 and 8 digits keep 7
                        // (EAN-8), 12 and 13 keep 12 (EAN-13), and 14 keeps 13 (GTIN-14). For 8,
                        // 13 and 14 digits, the existing last digit is thrown away and computed
                        // again.
                        barcode = barcode.Substring(0, barcode.Length == 14 ? 13 : barcode.Length <= 8 ? 7 : 12);
                        var sum = 0;
                        // Weights alternate 3 and 1 starting from the rightmost payload digit, so
                        // the same loop serves every payload length.
                        var tripleWeight = true;
                        for (var position = barcode.Length; position >= 1; position--)
                        {
                            var digit = Convert.ToInt32(barcode.Substring(position - 1, 1));
                            sum += tripleWeight ? digit * 3 : digit;
                            tripleWeight = !tripleWeight;
                        }
                        // The outer % 10 turns a sum that is already a multiple of ten into 0
                        // instead of 10. For "123456789012" the weighted sum is 92, so the check
                        // digit is (10 - 2) % 10 = 8, giving "1234567890128".
                        var checkDigit = (10 - sum % 10) % 10;
                        return $"{barcode}{checkDigit}";
                    }
                default:
                    return "";
            }
        }

        internal static string GetInStoreBarcode(string barcode)
        {
            // Zeroes the info digits. For example, "2112345678905" becomes "211234500000". Input
            // that does not match passes through unchanged.
            var inStoreBarcode = Regex.Replace(barcode, _ean13BarcodeRegex, _ean13BarcodeInfoReplace);
            // Appends a new check digit: the example gets a weighted sum of 32 and returns
            // "2112345000008". An unmatched input of an unsupported length returns "".
            inStoreBarcode = CalculateEan13ChecksumDigit(inStoreBarcode);
            return inStoreBarcode;
        }

        internal static string GetInStoreBarcodePLU(string barcode, bool removeLeftZeros)
        {
            // Extracts the PLU. "2100123678905" gives "00123". Input that does not match is
            // returned unchanged.
            var plu = Regex.Replace(barcode, _ean13BarcodeRegex, _ean13BarcodePLU);
            if (removeLeftZeros)
            {
                // Strips leading zeros, so "00123" becomes "123" and "00000" becomes "0".
                plu = Regex.Replace(plu, _barcodePLURegex, _ean13BarcodePLU);
            }
            return plu;
        }

        #region Obsolete
#pragma warning disable 0162
        /// <summary>
        /// Returns a dictionary with: AI, value.
        /// </summary>
        [Obsolete("Use the updated ParseEAN128  instead")]
        public static Dictionary<string, string> ParseEAN128_Obsolete(string barcode)
        {
            // Same loop as ParseEAN128, driven by _aiList. It has no length or range checks, and
            // it does not check for empty text after stripping a separator.
            var ailist = new Dictionary<string, string>();
            string process = null;

            try
            {
                while (!string.IsNullOrEmpty(barcode))
                {
                    var remAI = barcode;
                    // Each entry pairs an AI code with a short that encodes how to read the value.
                    // The switch below interprets it.
                    foreach (var ai in _aiList)
                    {
                        if (ailist.ContainsKey(ai.Key))
                            continue;
                        if (barcode[0] == C_FNC1) { barcode = barcode.Substring(1); }
                        if (barcode.StartsWith(ai.Key))
                        {
                            process = $"AI: {ai.Key}";
                            var length = 0;
                            var offset = 0;
                            var decimals = 0;
                            var decplaces = 0;
                            // -3 is a decimal quantity, -2 a single-digit length prefix, -1 a
                            // field ending at the separator, and a positive number a fixed length.
                            switch (ai.Value)
                            {
                                // The value always has 6 digits after the decimal-position digit.
                                // For "3102000150" it yields "0001.50".
                                case -3:
                                    {
                                        //Pattern matching:
                                        // 2: AI
                                        // 1: decimal places
                                        // 6: length
                                        length = 6;
                                        decplaces = Convert.ToInt32(barcode.Substring(ai.Key.Length, 1));
                                        offset = ai.Key.Length + 1;
                                        break;
                                    }
                                // Same rule as the DynamicLength branch of ParseEAN128: "235ABCDE"
                                // yields "ABCDE".
                                case -2:
                                    {
                                        //Pattern matching:
                                        // 2: AI
                                        // 6 Length (fixed)
                                        // whatever
                                        length = Convert.ToInt32(barcode.Substring(ai.Key.Length, 1));
                                        offset = ai.Key.Length + 1;
                                        break;
                                    }
                                // Runs to the separator or the end of the text, and decimals = 1
                                // skips the separator when the text advances.
                                case -1:
                                    {
                                        //Pattern matching:
                                        // 2: AI
                                        // x: VALUE
                                        // 1: DELIMITED / FNC1

                                        length = barcode.IndexOf(C_FNC1);
                                        if (length < 0)
                                        {
                                            length = barcode.Length;
                                        }
                                        offset = ai.Key.Length;
                                        length -= offset;
                                        decimals = 1;
                                        break;
                                    }
                                default:
                                    {
                                        //Pattern matching:
                                        // 2: AI
                                        // 6: Length (fixed)
                                        length = ai.Value;
                                        offset = ai.Key.Length;
                                        break;
                                    }
                            }
                            // Nothing compares the length with any bounds here. Only Substring
                            // failing on text that is too short stops a bad field.
                            var value = barcode.Substring(offset, length).Trim();
                            if (decplaces > 0)
                            {
                                value = value.Insert(value.Length - decplaces, ".");
                            }
                            ailist.Add(ai.Key, value);
                            barcode = offset + length + decimals < barcode.Length ? barcode.Substring(offset + length + decimals) : "";
                            break;
                        }
                    }
                    if (barcode == remAI)
                        break;
                }
                return ailist;
            }
            catch (Exception ex)
            {
                throw new Exception($"An error occured while processing the AI { process } from the barcode '{ barcode }'", ex );
            }
        }
#pragma warning restore 0162
        /// <summary>
        /// Table for ParseEAN128_Obsolete, using the short encoding described in its switch. Some
        /// entries differ from _allAIs, for example "91" as a fixed 20 characters and "8003" as a
        /// fixed 14. Codes "8100" to "8102" appear only here, so GetAiDefinition and
        /// GetAiDefinitions cannot describe them.
        /// </summary>
        [Obsolete("Use the new _allAIs list instead")]
        static List<KeyValuePair<string, short>> _aiList = new List<KeyValuePair<string, short>>
        {
            new KeyValuePair<string, short>("00", 18), //SSCC
            new KeyValuePair<string, short>("01", 14), //gtin
            new KeyValuePair<string, short>("02", 14), //gtin of contained trade items
            new KeyValuePair<string, short>("10", -1), //Batch or Lot Number
            new KeyValuePair<string, short>("11", 6 ), // Production date
            new KeyValuePair<string, short>("13", 6 ), // Packaging date
            new KeyValuePair<string, short>("15", 6 ), // Best Before Date
            new KeyValuePair<string, short>("17", 6 ), // Expiration Date
            new KeyValuePair<string, short>("20", 2), //Product variant
            new KeyValuePair<string, short>("21", -1), //Serial Number
            new KeyValuePair<string, short>("22", -1),
            new KeyValuePair<string, short>("23", -2), // Batch
            new KeyValuePair<string, short>("240", -1), //Additional Item Identification
            new KeyValuePair<string, short>("250", -1), //Second Serial number
            new KeyValuePair<string, short>("251", -1), //Reference to source entity
            new KeyValuePair<string, short>("30", -1), //Of items
            new KeyValuePair<string, short>("310", -3), //Net Weight, Kilograms
            new KeyValuePair<string, short>("311", -3),
            new KeyValuePair<string, short>("312", -3),
            new KeyValuePair<string, short>("313", -3),
            new KeyValuePair<string, short>("314", -3),
            new KeyValuePair<string, short>("315", -3),
            new KeyValuePair<string, short>("316", -3),
            new KeyValuePair<string, short>("320", -3),
            new KeyValuePair<string, short>("321", -3),
            new KeyValuePair<string, short>("322", -3),
            new KeyValuePair<string, short>("323", -3),
            new KeyValuePair<string, short>("324", -3),
            new KeyValuePair<string, short>("325", -3),
            new KeyValuePair<string, short>("326", -3),
            new KeyValuePair<string, short>("327", -3),
            new KeyValuePair<string, short>("328", -3),
            new KeyValuePair<string, short>("329", -3),
            new KeyValuePair<string, short>("330", -3),
            new KeyValuePair<string, short>("331", -3),
            new KeyValuePair<string, short>("332", -3),
            new KeyValuePair<string, short>("333", -3),
            new KeyValuePair<string, short>("334", -3),
            new KeyValuePair<string, short>("335", -3),
            new KeyValuePair<string, short>("336", -3),
            new KeyValuePair<string, short>("340", -3),
            new KeyValuePair<string, short>("341", -3),
            new KeyValuePair<string, short>("342", -3),
            new KeyValuePair<string, short>("343", -3),
            new KeyValuePair<string, short>("344", -3),
            new KeyValuePair<string, short>("345", -3),
            new KeyValuePair<string, short>("346", -3),
            new KeyValuePair<string, short>("347", -3),
            new KeyValuePair<string, short>("348", -3),
            new KeyValuePair<string, short>("349", -3),
            new KeyValuePair<string, short>("350", -3),
            new KeyValuePair<string, short>("351", -3),
            new KeyValuePair<string, short>("352", -3),
            new KeyValuePair<string, short>("353", -3),
            new KeyValuePair<string, short>("354", -3),
            new KeyValuePair<string, short>("355", -3),
            new KeyValuePair<string, short>("356", -3),
            new KeyValuePair<string, short>("360", -3),
            new KeyValuePair<string, short>("361", -3),
            new KeyValuePair<string, short>("362", -3),
            new KeyValuePair<string, short>("363", -3),
            new KeyValuePair<string, short>("364", -3),
            new KeyValuePair<string, short>("365", -3),
            new KeyValuePair<string, short>("366", -3),
            new KeyValuePair<string, short>("367", -3),
            new KeyValuePair<string, short>("368", -3),
            new KeyValuePair<string, short>("369", -3),
            new KeyValuePair<string, short>("37", -1), //Of items
            new KeyValuePair<string, short>("400", -1), //Purchase order number
            new KeyValuePair<string, short>("410", 13), //Deliver to location
            new KeyValuePair<string, short>("411", 13),
            new KeyValuePair<string, short>("412", 13),
            new KeyValuePair<string, short>("420", -1), //Zip code
            new KeyValuePair<string, short>("421", -1), //Zip code
            new KeyValuePair<string, short>("422", 3), //Country of origin
            new KeyValuePair<string, short>("423", -1), //Initial processing
            new KeyValuePair<string, short>("424", 3), // Country of processing
            new KeyValuePair<string, short>("425", 3), //Country of disassembly
            new KeyValuePair<string, short>("426", 3), //Country of full process chain
            new KeyValuePair<string, short>("427", -1), //Country subdivision of origin
            new KeyValuePair<string, short>("7030", -1), //Processor with country code
            new KeyValuePair<string, short>("7031", -1),
            new KeyValuePair<string, short>("7032", -1),
            new KeyValuePair<string, short>("7033", -1),
            new KeyValuePair<string, short>("7034", -1),
            new KeyValuePair<string, short>("7035", -1),
            new KeyValuePair<string, short>("7036", -1),
            new KeyValuePair<string, short>("7037", -1),
            new KeyValuePair<string, short>("7038", -1),
            new KeyValuePair<string, short>("7039", -1),
            new KeyValuePair<string, short>("8001", 14), // roll products
            new KeyValuePair<string, short>("8002", -1), // cellular mobile
            new KeyValuePair<string, short>("8003", 14), // GRAI
            new KeyValuePair<string, short>("8004", -1), // GIAI
            new KeyValuePair<string, short>("8005", 6 ), // Price per unit
            new KeyValuePair<string, short>("8100", 6),
            new KeyValuePair<string, short>("8101", 10),
            new KeyValuePair<string, short>("8102", 2),
            new KeyValuePair<string, short>("90", -1), //Internal
            new KeyValuePair<string, short>("91", 20), //Internal
            new KeyValuePair<string, short>("92", -1), //Internal
            new KeyValuePair<string, short>("93", -1), //Internal
            new KeyValuePair<string, short>("94", -1), //Internal
            new KeyValuePair<string, short>("95", -1), //Internal
            new KeyValuePair<string, short>("96", -1), //Internal
            new KeyValuePair<string, short>("97", -1), //Internal
            new KeyValuePair<string, short>("98", -1), //Internal
            new KeyValuePair<string, short>("99", -1), //Internal
        };
        #endregion
    }
}
