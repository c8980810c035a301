/*
 * Converts a setting text holding three groups of comma-separated prefixes, for variable weight,
 * quantity and price, to and from InstoreEanProcessingPrefixes.
 */
namespace JalvaNex.Plugins.Barcode.ProductBarcodes
{
    public static class InstoreEanProcessingParser
    {
        public static InstoreEanProcessingPrefixes Parse(string valueToParse)
        {
            if (string.IsNullOrEmpty(valueToParse))
                return null;

            // Spaces are removed everywhere, so "20, 21 | 22 | 23" yields {20,21}, {22} and {23}.
            string[] prefixes = valueToParse.Replace(" ", "").Split('|');

            // Any other group count gives null rather than a partial result.
            if (prefixes.Length != 3)
                return null;

            InstoreEanProcessingPrefixes parameter = new InstoreEanProcessingPrefixes
            {
                VariableWeightPrefixes = prefixes[0].Split(','),
                VariableQtyPrefixes = prefixes[1].Split(','),
                VariablePricePrefixes = prefixes[2].Split(',')
            };

            return parameter;
        }

        public static string ToValueString(InstoreEanProcessingPrefixes parameter)
        {
            // The groups are written back without spaces, so parsing this output gives the same
            // arrays. A null array makes string.Join throw.
            return string.Format("{0}|{1}|{2}",
                                 string.Join(",", parameter.VariableWeightPrefixes),
                                 string.Join(",", parameter.VariableQtyPrefixes),
                                 string.Join(",", parameter.VariablePricePrefixes));
        }
    }

    public class InstoreEanProcessingPrefixes
    {
        public string[] VariableWeightPrefixes { get; set; }
        public string[] VariableQtyPrefixes { get; set; }
        public string[] VariablePricePrefixes { get; set; }
    }
}
