/*
 * Builds a GS1-128 string in human-readable form from a template of "(ai){source}" pairs.
 * InitalizeFromString must run first: it turns each pair, in template order, into an
 * OutputVariable. Compose then looks up each source in BaseValues by case-insensitive key and
 * formats the value by the kind of its AI definition from Helper. It writes each element as
 * "(ai)value". After an element whose length varies, a FNC1 character is written at the start of
 * the next item so that a reader can tell where the element ends.
 */
using JalvaNex.Plugins.Barcode.ProductBarcodes.Composing;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Linq;
using System;

namespace JalvaNex.Plugins.Barcode.ProductBarcodes.Composing
{
    public class Gs1_128BarcodeComposer : ComplexBarcodeComposer
    {
        #region Private Fields

        /// <summary>
        /// ASCII group separator, the data form GS1 uses for FNC1 to end a variable-length element.
        /// </summary>
        private const char C_FNC1 = '\x1D';

        /// <summary>
        /// Matches, for example, "(10){batch}", giving ai "10" and source "batch". The ai is 2 to 4
        /// digits and the source is lowercase letters or digits 1 to 6.
        /// </summary>
        private static Regex regex = new Regex("\\((?<ai>[0-9]{2,4})\\)(\\{(?<source>[a-z1-6]+)\\})");

        #endregion

        #region ComplexBarcodeComposer Overrides

        public override void InitalizeFromString(string value)
        {
            // Text outside the pairs is ignored, and a template with no match adds no variables.
            foreach (Match matches in regex.Matches(value))
            {
                string source = matches.Groups["source"].Value;
                string key = matches.Groups["ai"].Value;

                AddOutputVariable(new ComplexBarcodeComposer.OutputVariable(key, source));
            }
        }

        public override string Compose()
        {
            List<string> aiElements = new List<string>();
            bool variableLength = false;

            foreach (var item in OutputVariables)
            {
                // The separator belongs to the previous element, so it is written and the flag
                // cleared before this item is formatted. The last element never gets a trailing
                // one.
                if (variableLength)
                {
                    aiElements.Add(C_FNC1.ToString());
                    variableLength = false;
                }

                AiDefinition aiDef = Helper.GetAiDefinition(item.Key);

                string aiValue = null;

                // Exact, case-sensitive match on the name "quantity". The stored value must be a
                // boxed decimal for the cast.
                if (item.Source == ComplexBarcodeComposer.StandardBaseKeysEnum.quantity.ToString())
                {
                    decimal aiSourceValue = (decimal)this.BaseValues.Where(w => w.Key.Equals(item.Source, StringComparison.OrdinalIgnoreCase)).SingleOrDefault().Value;

                    switch (aiDef.AiKind)
                    {
                        case AiDefinition.AiKindEnum.FixedLength:
                            // Convert.ToInt32 rounds to the nearest integer, halves to even, so
                            // 12.6 with Length 8 gives "00000013".
                            aiValue = Convert.ToInt32(aiSourceValue).ToString("0").PadLeft(aiDef.Length, '0');
                            break;
                        case AiDefinition.AiKindEnum.Delimited:
                            aiValue = Convert.ToInt32(aiSourceValue).ToString("0");
                            variableLength = true;
                            break;
                        case AiDefinition.AiKindEnum.DynamicLength:
                            aiValue = Convert.ToInt32(aiSourceValue).ToString("0");

                            if (aiValue.Length < aiDef.MinLength)
                                aiValue = aiValue.PadLeft(aiDef.MinLength, '0');

                            variableLength = true;
                            
                            break;
                        case AiDefinition.AiKindEnum.DecimalQuantity:
                            // The AI's last digit is the number of decimals. For AI 3102, 1.5
                            // becomes 1.5 × 100 = 150, which a MinLength of 6 pads to "000150". No
                            // FNC1 follows.
                            int quantifier = Convert.ToInt16(item.Key.Substring(item.Key.Length - 1, 1));

                            aiSourceValue = aiSourceValue * Convert.ToInt32(Math.Pow(10, quantifier));

                            aiValue = Convert.ToInt32(aiSourceValue).ToString("0").PadLeft(aiDef.MinLength, '0');
                            break;
                    }

                    aiElements.Add("(" + item.Key + ")" + aiValue);
                }
                else if (aiDef.AiKind == AiDefinition.AiKindEnum.Date || aiDef.AiKind == AiDefinition.AiKindEnum.DateTime)
                {
                    // Date and DateTime kinds are chosen by the AI definition, not by the source
                    // name. The value must be a boxed DateTime. It is written with a two-digit
                    // year, and no FNC1 follows.
                    DateTime aiSourceValue = (DateTime)this.BaseValues.Where(w => w.Key.Equals(item.Source, StringComparison.OrdinalIgnoreCase)).SingleOrDefault().Value;


                    string dateFormatter = "yyMMdd";

                    if (aiDef.AiKind == AiDefinition.AiKindEnum.DateTime) dateFormatter = "yyMMddHHmm";

                    aiElements.Add("(" + item.Key + ")" + aiSourceValue.ToString(dateFormatter));
                }
                else
                {
                    aiValue = this.BaseValues.Where(w => w.Key.Equals(item.Source, StringComparison.OrdinalIgnoreCase)).SingleOrDefault().Value?.ToString();

                    // A missing or blank value drops the whole element, AI included.
                    if (string.IsNullOrWhiteSpace(aiValue))
                    {
                        continue;
                    }
                    else
                    {
                        // A fixed Length only truncates and never pads, while MaxLength truncates
                        // and marks the element variable. With neither set, the value is kept
                        // whole and no FNC1 follows it.
                        if (aiDef.Length > 0)
                        {
                            if (aiValue.Length > aiDef.Length) aiValue = aiValue.Substring(0, aiDef.Length);
                        }
                        else if (aiDef.MaxLength > 0)
                        {
                            if (aiValue.Length > aiDef.MaxLength) aiValue = aiValue.Substring(0, aiDef.MaxLength);

                            variableLength = true;
                        }

                        aiElements.Add("(" + item.Key + ")" + aiValue);
                    }
                }
            }

            // Elements are concatenated with nothing between them except the FNC1 characters
            // inserted above.
            return string.Join(string.Empty, aiElements);
        }

        #endregion
    }
}
