/*
 * Marked obsolete with error set, so code that refers to it fails to compile. It reads a template
 * whose pieces are separated by '§', each ending in one "{source:format}" or "{source,width}"
 * placeholder. Each piece becomes a format string tied to its source. Compose fills each one from
 * the matching BaseValues entry and concatenates the results.
 */
using JalvaNex.Plugins.Barcode.ProductBarcodes.Composing;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace JalvaNex.Plugins.Barcode.ProductBarcodes.Composing
{
    [Obsolete("Just for testing purposes", true)]
    class __CustomBarcodeComposes : ComplexBarcodeComposer
    {
        private static Regex regex = new Regex("^(.*)\\{(?<source>[a-z1-6]+)([:,].*\\})$");

        #region ComplexBarcodeComposer Overrides

        public override void InitalizeFromString(string value)
        {
            //Template content
            string[] data = value.Split('§', StringSplitOptions.None);

            foreach (string dat in data)
            {
                string source = regex.Match(dat).Groups["source"].Value;
                // Puts index 0 in place of the source name and keeps the format part, so
                // "Q{quantity:0000}" becomes "Q{0:0000}", which Compose fills with 12 as "Q0012".
                // A piece with no ':' or ',' after the name does not match and stays unchanged,
                // with an empty source.
                string templateString = regex.Replace(dat, "$1{0$2");

                AddOutputVariable(new OutputVariable(templateString, source));
            }
        }

        public override string Compose()
        {
            List<string> aiElements = new List<string>();

            foreach (var item in OutputVariables)
            {
                // Looked up by case-insensitive key. string.Format then applies the piece's format
                // to the value.
                var value = this.BaseValues.Where(w => w.Key.Equals(item.Source, StringComparison.OrdinalIgnoreCase)).SingleOrDefault().Value;

                aiElements.Add(string.Format(item.Key, value));
            }

            return string.Join(string.Empty, aiElements);
        }

        #endregion
    }
}
