/*
 * Parses a comma-separated processing parameter into the GS1-128 application identifiers used to
 * read a product's barcode. These are quantity AIs, each with an optional multiplier or divider,
 * batch AIs, complementary AIs with a value, a quantity-editable flag, an SSCC flag and
 * serial-number AIs. Every AI not marked optional with a leading '*' is also entered in
 * RequiredAIs, keyed by the AI. Its value is a marker for quantity, batch or serial number, or the
 * complementary value. EAN128Manager builds one from its default parameter, and replaces it with
 * one built from a product's exception attribute only when the new one has IaQtyValid.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace JalvaNex.Plugins.Barcode.ProductBarcodes
{
    public class EAN128ProcessParameter
    {
        /// <summary>
        /// One entry per '|'-separated AI in the first field; the list stays empty when that field
        /// is empty.
        /// </summary>
        internal List<IaQtyDefinition> IaQty { get; private set; }
        internal List<string> IaBatch { get; private set; }
        /// <summary>
        /// Maps each complementary AI to the text after ':' in its item.
        /// </summary>
        internal Dictionary<string, string> IaComplementary { get; private set; } = new Dictionary<string, string>();
        /// <summary>
        /// Keys must be unique: the same AI appearing twice across the quantity, batch,
        /// complementary or serial fields makes Dictionary.Add throw an ArgumentException.
        /// </summary>
        internal Dictionary<string, string> RequiredAIs { get; private set; } = new Dictionary<string, string>();
        internal bool QtyEditable { get; private set; }
        public QtyAIRequirementsEnum QtyRequirements { get; set; }

        internal List<string> IaSerialNumber { get; private set; }

        /// <summary>
        /// True once at least one quantity AI was parsed; EAN128Manager uses it to decide whether
        /// an exception parameter replaces the default and whether the usage parameter is kept.
        /// </summary>
        internal bool IaQtyValid { get { return IaQty.Count > 0; } }

        internal static EAN128ProcessParameter Empty
        {
            // Each read returns a new instance with empty quantity and batch lists, so IaQtyValid
            // is false on it.
            get { return new EAN128ProcessParameter(); }
        }

        internal bool RequireSSCC { get; private set; }
        

        /// <summary>
        /// empty ctor
        /// </summary>
        private EAN128ProcessParameter()
        {
            IaQty = new List<IaQtyDefinition>();
            IaBatch = new List<string>();
        }

        public EAN128ProcessParameter(string parametroTratamento)
        {
            IaQty = new List<IaQtyDefinition>();

            //<AI para Quantidade>,<AI para numero de lote>,<IAs complementares>,<Qty editavel (1 para indicar)>,<RequireSSCC>,<IA para Serial Number>
            //Exemplo:
            //    "30,240:PARTNO<;241:PARTREV*)": IA para Quantidade: (0)30, IA para NºLote: (0)null, IA complementares: (3)240, (3)241  ": Cálculo PartNo, (5)("1") indica que o campo da quantidade é editavel, (6)("1")obriga a utilizar a EAN128, (7)241 indica uma IA para reconhecer o numero de serie
            //exemplo 2 
            //    "1303,9D1", IA para Quantidade: (0)1303, IA para NºLote: (0)9D1, IA complementares: "", Qty editavel (1) e RequireSSCC não
            var processingCfg = parametroTratamento.Split(',');

            // Splitting even an empty string yields one element, so index 0 always exists; when it
            // is empty, no quantity AI is added and QtyRequirements stays at its default value,
            // Required.
            if (!string.IsNullOrEmpty(processingCfg[0]))
            {
                QtyRequirements = QtyAIRequirementsEnum.Required;
                // The prefixes are checked in order, '*' then '-', so "*-30" ends as AssumeZero;
                // only the Required mode adds the quantity AIs to RequiredAIs.
                if (processingCfg[0].StartsWith("*"))
                {
                    processingCfg[0] = processingCfg[0].Substring(1);
                    QtyRequirements = QtyAIRequirementsEnum.AssumeOneUnit;
                }
                if (processingCfg[0].StartsWith("-"))
                {
                    processingCfg[0] = processingCfg[0].Substring(1);
                    QtyRequirements = QtyAIRequirementsEnum.AssumeZero;
                }
                var aiQty = processingCfg[0].Split('|');   //para tratar multiplas IAs para quantidade
                foreach (var ai in aiQty)
                {
                    var iaQtyDef = new IaQtyDefinition();
                    // A '/' or '*' after the first character splits the AI from its factor:
                    // "3102/100" gives IA "3102" with Divider 100 while Multiplier keeps its
                    // default of 1, and "30*12" gives Multiplier 12.
                    var n = ai.IndexOfAny(new char[] { '/', '*' });

                    if (n > 0)
                    {
                        iaQtyDef.IA = ai.Substring(0, n);
                        if (ai[n] == '*')
                        {
                            // The factor must parse as a 16-bit integer, otherwise Convert throws.
                            iaQtyDef.Multiplier = Convert.ToInt16(ai.Substring(n + 1));
                        }
                        else //divide
                        {
                            iaQtyDef.Divider = Convert.ToInt16(ai.Substring(n + 1));
                        }
                    }
                    else
                    {
                        iaQtyDef.IA = ai;
                        iaQtyDef.Divider = 1;
                        iaQtyDef.Multiplier = 1;
                    }
                    IaQty.Add(iaQtyDef);
                    if (QtyRequirements == QtyAIRequirementsEnum.Required)
                        RequiredAIs.Add(iaQtyDef.IA, "*qty*");
                }
            }

            // Batch AI without requirements
            if (processingCfg.Length > 1 && !string.IsNullOrEmpty(processingCfg[1].Trim()) && processingCfg[1].Trim() != "0")
            {
                // A blank field or "0" means no batch AI; a leading '*' makes the AIs optional, so
                // "*10|21" gives IaBatch "10" and "21" with no RequiredAIs entries.
                bool required = true;
                var batchAIS = processingCfg[1];
                if (batchAIS.StartsWith("*"))
                {
                    batchAIS = batchAIS.Substring(1);
                    required = false;
                }
                IaBatch = batchAIS.Trim().Split('|').ToList();
                if (required)
                    IaBatch.ForEach(f => RequiredAIs.Add(f, "*batchnr*"));
            }
            else
                IaBatch = new List<string>();

            if (processingCfg.Length > 2 && !string.IsNullOrWhiteSpace(processingCfg[2]))
            {
                // Items are separated by ';', each written as AIs joined by '|', then ':' and a
                // value; an item without ':' makes Substring throw. "241|242:X" maps both 241 and
                // 242 to "X".
                var iAsExtra = processingCfg[2].Split(';');

                for (int n = 0; n <= iAsExtra.Length - 1; n++)
                {
                    var item = iAsExtra[n];
                    var required = true;
                    if(item.StartsWith("*"))
                    {
                        required = false;
                        item = item.Substring(1);
                    }
                    var index = item.IndexOf(":");
                    var fieldList = item.Substring(0, index).Split('|');
                    var value = item.Substring((index + 1));
                    foreach (var field in fieldList)
                    {
                        IaComplementary.Add(field, value);
                        if (required)
                            RequiredAIs.Add(field, value);
                    }
                }
            }

            // Qty Editable
            if (processingCfg.Length > 3)
                QtyEditable = (processingCfg[3] == "1");
            else QtyEditable = false;

            //RequireSSCC
            if (processingCfg.Length > 4)
                RequireSSCC = (processingCfg[4] == "1");
            else RequireSSCC = false;


            // SerialNumber AI without requirements
            if (processingCfg.Length > 5 && !string.IsNullOrEmpty(processingCfg[5].Trim()) && processingCfg[5].Trim() != "0")
            {
                // Parsed like the batch field: blank or "0" means no serial-number AI, and a
                // leading '*' keeps the AIs out of RequiredAIs.
                bool required = true;
                var _serialNumberAI = processingCfg[5];
                if (_serialNumberAI.StartsWith("*"))
                {
                    _serialNumberAI = _serialNumberAI.Substring(1);
                    required = false;
                }
                IaSerialNumber = _serialNumberAI.Trim().Split('|').ToList();
                if (required)
                    IaSerialNumber.ForEach(f => RequiredAIs.Add(f, "*serialnr*"));
            }
            else
                IaSerialNumber = new List<string>();

        }
        
        /// <summary>
        /// One quantity AI with the multiplier and divider parsed for it; both default to 1 when
        /// the AI has no factor.
        /// </summary>
        internal class IaQtyDefinition
        {
            public string IA { get; set; }
            public decimal Multiplier { get; set; }
            public decimal Divider { get; set; }

            public IaQtyDefinition()
            {
                Multiplier = 1;
                Divider = 1;
            }
        }

        /// <summary>
        /// Set by the first field's prefix: no prefix gives Required, '*' gives AssumeOneUnit and
        /// '-' gives AssumeZero.
        /// </summary>
        public enum QtyAIRequirementsEnum
        {
            Required = 0,
            AssumeOneUnit,
            AssumeZero
        }
    }
}
