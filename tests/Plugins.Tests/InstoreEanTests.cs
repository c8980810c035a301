/*
 * Tests in-store EAN-13 labels through ProductBarcodeProcessor, where a variable-weight or price
 * value is embedded in the code, and the parser for the prefix parameter. The processor needs
 * StartNewBarcode before each ProcessBarcode call.
 */
using JalvaNex.Plugins.Barcode.Common;
using JalvaNex.Plugins.Barcode.ProductBarcodes;
using Xunit;

namespace Plugins.Tests
{
    public class InstoreEanTests
    {
        private static ProductBarcodeProcessor Process(string barcode)
        {
            // A "310" quantity parameter and empty usage and extra parameters. The barcodes here
            // are EAN-13, so the GS1-128 settings play no part in these reads.
            var processor = new ProductBarcodeProcessor(new EAN128Manager("310", ""), "");
            processor.StartNewBarcode();
            processor.ProcessBarcode(new ProductBarcodeDefinition(barcode, SymbologyEnum.EAN13));
            return processor;
        }

        [Fact]
        public void Weight_label_gives_locked_quantity_in_kilos_and_the_base_item_code()
        {
            // The digits 01250 hold 1.25 kg with three decimals, and the quantity is locked. The
            // item code has the value digits set to zero and the last EAN-13 digit, the check
            // digit, recomputed.
            var processor = Process("2812345012505");

            Assert.Equal(1.25m, processor.Quantity);
            Assert.True(processor.LockQuantity);
            Assert.Equal("2812345000007", processor.ProductBarcode);
        }

        [Fact]
        public void Price_label_gives_locked_unit_price()
        {
            // Here the same digits hold a price with two decimals, 12.50. The quantity stays at
            // one unit.
            var processor = Process("2600123012508");

            Assert.Equal(12.5m, processor.UnitPrice);
            Assert.True(processor.LockPrUnit);
            Assert.Equal(1m, processor.Quantity);
            Assert.Equal("2600123000000", processor.ProductBarcode);
        }

        [Fact]
        public void Plain_ean13_is_one_unit_of_itself()
        {
            // A code without an in-store prefix is one unit of itself, and its quantity is not
            // locked.
            var processor = Process("5601234567892");

            Assert.Equal(1m, processor.Quantity);
            Assert.False(processor.LockQuantity);
            Assert.Equal("5601234567892", processor.ProductBarcode);
        }

        [Fact]
        public void Prefix_parameter_needs_three_groups()
        {
            // Three groups separated by '|'. The first group is a comma list of variable-weight
            // prefixes, and spaces around them are trimmed. ToValueString writes the groups back
            // without those spaces.
            var prefixes = InstoreEanProcessingParser.Parse("21, 22|23|24");
            Assert.Equal(new[] { "21", "22" }, prefixes.VariableWeightPrefixes);
            Assert.Equal("21,22|23|24", InstoreEanProcessingParser.ToValueString(prefixes));

            // With only two groups the parameter is rejected, and Parse returns null.
            Assert.Null(InstoreEanProcessingParser.Parse("21|23"));
        }
    }
}
