/*
 * Builds a barcode from a template such as A{gtin}B{batchnr:X}. InitalizeFromString cuts the
 * template into one piece per placeholder and turns each piece into a format string. Compose then
 * fills every piece from BaseValues and joins the results.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace JalvaNex.Plugins.Barcode.ProductBarcodes.Composing
{
    public class CustomBarcodeComposer : ComplexBarcodeComposer
    {
        private static CultureInfo UsCulture = new CultureInfo("en-us");
        private static Regex regex1 = new Regex(@"(?:(?:[^\{]*)\{(?<source>[a-z1-6]+)(?:[:,]?[^\}]*\})?(?:[^\{]*))");
        private static Regex regex2 = new Regex(@"^(?<l1>.*)\{(?<source>[a-z1-6]+)(?<l2>[:,]?.*\}.*)$");

        public override void InitalizeFromString(string value)
        {
            foreach (Match match in regex1.Matches(value))
            {
                var source = match.Groups["source"].Value;
                // For example, the piece A{gtin}B becomes A{0}B with source gtin, and the piece
                // {batchnr:X} becomes {0:X}.
                var key = regex2.Replace(match.Value, "${l1}{0${l2}");
                AddOutputVariable(new OutputVariable(key, source));
            }
        }

        public override string Compose()
        {
            List<string> values = new List<string>();
            foreach (OutputVariable ai in OutputVariables)
            {
                // A missing key gives null, which formats as empty. SingleOrDefault throws if two
                // base values match. Both lists must be set before this runs.
                object value = BaseValues.SingleOrDefault(w => w.Key.Equals(ai.Source, System.StringComparison.InvariantCultureIgnoreCase)).Value;
                values.Add(string.Format(CultureInfo.InvariantCulture, ai.Key, value));
            }

            return string.Join(string.Empty, values);
        }
    }
}
