/*
 * Tests GS1-128 product barcode reading and composing. EAN128Manager holds which application
 * identifiers (AIs) a read needs, and ProductBarcodeProcessor collects them over one or more scans
 * until the read is complete. Helper.ParseEAN128 splits the raw AIs, and the composers build
 * barcode text from templates. Every read must begin with StartNewBarcode.
 */
using System;
using JalvaNex.Plugins.Barcode.Common;
using JalvaNex.Plugins.Barcode.ProductBarcodes;
using JalvaNex.Plugins.Barcode.ProductBarcodes.Composing;
using Xunit;

namespace Plugins.Tests
{
    public class ProductBarcodeTests
    {
        /// <summary>
        /// Character 29 is the GS1 FNC1 separator, which ends a variable-length value when another
        /// AI follows it.
        /// </summary>
        private const char FNC1 = (char)29;
        private const string GTIN = "05601234567892";

        /// <summary>
        /// The first argument lists the AIs the read needs, separated by commas. The scan is always
        /// treated as GS1-128.
        /// </summary>
        private static ProductBarcodeProcessor Process(string processParameter, string barcode, string usageParameter = "")
        {
            var processor = new ProductBarcodeProcessor(new EAN128Manager(processParameter, usageParameter), "");
            processor.StartNewBarcode();
            processor.ProcessBarcode(new ProductBarcodeDefinition(barcode, SymbologyEnum.EAN128));
            return processor;
        }

        [Fact]
        public void Gs1_128_product_barcode_gives_gtin_quantity_batch_and_expiry()
        {
            // AI 01 carries the 14-digit GTIN. AI 3102 is a weight in kg with two decimals, so
            // 001250 gives 12.50. AI 10 is the batch, ended by FNC1. AI 17 is a YYMMDD date, so
            // 251231 gives 31 December 2025, which can be read under the name EXPIRY given in the
            // parameter.
            var processor = Process("310,10,17:EXPIRY", "01" + GTIN + "3102001250" + "10LOT42" + FNC1 + "17251231");

            Assert.True(processor.ReadComplete);
            Assert.Equal(GTIN, processor.ProductBarcode);
            Assert.Equal(12.5m, processor.Quantity);
            Assert.True(processor.LockQuantity);
            Assert.Equal("LOT42", processor.Batch);
            Assert.Equal(new DateTime(2025, 12, 31), processor.ParseDateAIValue("EXPIRY"));
        }

        [Fact]
        public void Gs1_128_read_stays_incomplete_until_the_required_batch_is_scanned()
        {
            // The batch AI 10 is required but missing from the first scan, so the read is not
            // complete yet. A second scan that carries it completes the read and keeps the
            // quantity already found.
            var processor = Process("310,10", "01" + GTIN + "3102001250");
            Assert.False(processor.ReadComplete);

            processor.ProcessBarcode(new ProductBarcodeDefinition("10LOT42", SymbologyEnum.EAN128));
            Assert.True(processor.ReadComplete);
            Assert.Equal(12.5m, processor.Quantity);
        }

        [Fact]
        public void Gs1_128_quantity_ai_multiplier_and_serial_number()
        {
            // AI 30 is a plain count. "30*12" multiplies the count by 12, so 5 becomes 60.
            Assert.Equal(60m, Process("30*12", "01" + GTIN + "305").Quantity);

            // Empty comma slots keep their places, so 21 (serial number) sits in a later position
            // of the parameter. A count of 5 without a multiplier still gives a quantity of 1
            // here.
            var serial = Process("30,,,,,21", "01" + GTIN + "305" + FNC1 + "21SN9");
            Assert.Equal("SN9", serial.SerialNumber);
            Assert.Equal(1m, serial.Quantity);
        }

        [Fact]
        public void Gs1_128_parser_rejects_a_value_longer_than_its_ai_allows()
        {
            Assert.Equal("LOT42", Helper.ParseEAN128("01" + GTIN + "10LOT42")["10"]);
            // The batch value may hold at most 20 characters, so 21 characters make the parser
            // throw.
            Assert.Throws<Exception>(() => Helper.ParseEAN128("01" + GTIN + "10" + new string('A', 21)));
        }

        [Fact]
        public void Usage_parameter_keeps_the_whole_attribute_id()
        {
            // Everything after '=' is not part of the attribute name, which keeps "comCoresId"
            // whole. Once a product carries that attribute with the value 925, the usage becomes
            // Required.
            var manager = new EAN128Manager("310", "1,comCoresId=925");
            Assert.Equal("comCoresId", manager.Usage.IdAttribute);

            manager.SetProduct("REF1", new System.Collections.Generic.Dictionary<string, string> { { "comCoresId", "925" } });
            Assert.Equal(UsageTypeEnum.Required, manager.Usage.UsageType);
        }

        [Fact]
        public void Exception_attribute_gives_the_quantity_ai_the_default_parameter_lacks()
        {
            // The default parameter leaves the quantity slot empty. The product's qtyParam
            // attribute supplies "310", and with it the 3102 weight is read as 12.5.
            var manager = new EAN128Manager(",10", "1,,qtyParam");
            manager.SetProduct("REF1", new System.Collections.Generic.Dictionary<string, string> { { "qtyParam", "310" } });

            var processor = new ProductBarcodeProcessor(manager, "");
            processor.StartNewBarcode();
            processor.ProcessBarcode(new ProductBarcodeDefinition("01" + GTIN + "3102001250", SymbologyEnum.EAN128));
            Assert.True(processor.ReadComplete);
            Assert.Equal(12.5m, processor.Quantity);
        }

        [Fact]
        public void Gs1_128_scan_without_a_manager_gives_the_product()
        {
            // With a null manager no AIs are required, so the GTIN alone completes the read.
            var processor = new ProductBarcodeProcessor(null, "");
            processor.StartNewBarcode();
            processor.ProcessBarcode(new ProductBarcodeDefinition("01" + GTIN + "10LOT42", SymbologyEnum.EAN128));

            Assert.True(processor.ReadComplete);
            Assert.Equal(GTIN, processor.ProductBarcode);
        }

        [Fact]
        public void Gs1_128_composer_writes_ais_with_fnc1_after_variable_length_values()
        {
            var composer = new Gs1_128BarcodeComposer();
            composer.InitalizeFromString("(01){gtin}(3102){quantity}(10){batchnr}(17){gooduntildate}");
            composer.AddValue(ComplexBarcodeComposer.StandardBaseKeysEnum.gtin, GTIN);
            composer.AddValue(ComplexBarcodeComposer.StandardBaseKeysEnum.quantity, 12.5m);
            composer.AddValue(ComplexBarcodeComposer.StandardBaseKeysEnum.batchnr, "LOT42");
            composer.AddValue(ComplexBarcodeComposer.StandardBaseKeysEnum.gooduntildate, new DateTime(2025, 12, 31));

            // Fixed-length values follow their AI directly. The quantity 12.5 is written as 001250
            // for AI 3102, the date as 251231, and FNC1 follows only the variable-length batch.
            Assert.Equal("(01)" + GTIN + "(3102)001250(10)LOT42" + FNC1 + "(17)251231", composer.Compose());
        }

        [Fact]
        public void Custom_composer_formats_each_template_piece()
        {
            var composer = new CustomBarcodeComposer();
            // Text outside the braces is copied as it is. A format after ':' is applied to the
            // value, so 2.5 with "0.00" gives 2.50.
            composer.InitalizeFromString("P{itemcode}-Q{quantity:0.00}");
            composer.AddValue(ComplexBarcodeComposer.StandardBaseKeysEnum.itemcode, "A7");
            composer.AddValue(ComplexBarcodeComposer.StandardBaseKeysEnum.quantity, 2.5m);

            Assert.Equal("PA7-Q2.50", composer.Compose());
        }
    }
}
