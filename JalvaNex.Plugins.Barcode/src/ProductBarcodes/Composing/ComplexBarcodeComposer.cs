/*
 * Base for composing a barcode string from named values: callers fill BaseValues through AddValue
 * and fill OutputVariables, each pairing an output Key with the Source name of a base value, and a
 * subclass's Compose turns both into the final text. OutputVariables comes from
 * InitalizeFromString, from AddOutputVariable calls, or from ComposeBarcode, which also composes
 * at once.
 */
using System.Collections.Generic;
using System.Linq;

namespace JalvaNex.Plugins.Barcode.ProductBarcodes.Composing
{
    public abstract class ComplexBarcodeComposer
    {
        public List<OutputVariable> OutputVariables { get; protected set; }
        public List<KeyValuePair<string, object>> BaseValues { get; set; }

        public string ComposeBarcode(OutputVariable[] applicationIdentifiers)
        {
            // This replaces any output variables added earlier, so the result depends only on the
            // given array.
            OutputVariables = applicationIdentifiers.ToList();
            return Compose();
        }

        public abstract void InitalizeFromString(string v);

        public abstract string Compose();

        public void AddOutputVariable(OutputVariable ai)
        {
            if (OutputVariables == null)
                OutputVariables = new List<OutputVariable>();

            OutputVariables.Add(ai);
        }

        /// <summary>
        /// The key is stored as the enum member name, for example gtin, so string lookups see that
        /// lowercase name.
        /// </summary>
        public void AddValue(StandardBaseKeysEnum key, object value)
        {
            AddValue(key.ToString(), value);
        }

        public void AddValue(string key, object value)
        { 
            if (BaseValues == null)
                BaseValues = new List<KeyValuePair<string, object>>();

            // Duplicate keys are kept as separate entries, because nothing here looks up or
            // replaces an existing key.
            BaseValues.Add(new KeyValuePair<string, object>(key, value));
        }

        public enum StandardBaseKeysEnum
        {
            gtin,
            barcode,
            container,
            quantity,
            batchnr,
            productiondate,
            gooduntildate,
            serialnumber,
            itemcode,
            ean13,
            variantdim1,
            variantdim2,
            variantdim3
        }

        public class OutputVariable
        {
            public string Key { get; set; }
            public string Source { get; set; }
            public OutputVariable(string variableKey, StandardBaseKeysEnum sourceKey) : this(variableKey, sourceKey.ToString())
            {
            }
            public OutputVariable(string variableKey, string sourceKey)
            {
                this.Key = variableKey;
                this.Source = sourceKey;
            }
        }
    }
}
