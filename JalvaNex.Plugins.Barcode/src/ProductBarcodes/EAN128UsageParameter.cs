/*
 * Parses the usage parameter in the form "<1>,<attribute>=<v1>;<vn>,<exception attribute>", which
 * decides when a product's quantity AI is taken into account. EAN128Manager reads
 * IdExceptionAttribute to swap in a product-specific processing parameter. It then checks
 * IdAttribute and Values against the product's attributes, and sets UsageType to NotUsed when the
 * product lacks the attribute or has none of the listed values.
 */
using System;
using System.Collections.Generic;

namespace JalvaNex.Plugins.Barcode.ProductBarcodes
{
    public class EAN128UsageParameter
    {
        public string IdExceptionAttribute { get; set; }
        public string IdAttribute { get; set; }
        public UsageTypeEnum UsageType { get; set; }
        public List<string> Values { get; set; }
        
        public bool HasCharacteristic
        {
            get { return !string.IsNullOrEmpty(IdAttribute); }
        }

        /// <summary>
        /// Each read returns a new NotUsed instance with blank names and no values, so
        /// EAN128Manager can reset its usage without sharing state with another manager.
        /// </summary>
        internal static EAN128UsageParameter Empty
        {
            get { return new EAN128UsageParameter(); }
        }

        
        private EAN128UsageParameter()
        {
            IdExceptionAttribute = "";
            IdAttribute = "";
            UsageType = UsageTypeEnum.NotUsed;
            Values = new List<string>();            
        }

        /// <param name="usageParameter">string with format: &lt;IS Used&gt;,&lt;IDAtrribute&gt;=[strVal1][;strValn],&lt;IDExceptionAtrribute&gt;</param>
        /// Exemple1: "1,comCoresId=925"
        public EAN128UsageParameter(string usageParameter)
        {
            var usageCfg = usageParameter.Split(',');

            //1,comCoresId=925
            if (usageCfg[0] == "1")
            {
                UsageType = UsageTypeEnum.Required;
            }
            else
            {
                UsageType = UsageTypeEnum.NotUsed;
            }

            if (usageCfg.Length > 1 & UsageType == UsageTypeEnum.Required)
            {

                if (string.IsNullOrEmpty(usageCfg[1].Trim()))
                {
                    IdAttribute = "";
                }
                else
                {
                    const string simbolo = "=";
                    var n = usageCfg[1].IndexOf(simbolo);
                    if (n == -1)
                    {
                        //erro, não existe a origem das valid-values, e mete como se tivesse vazio, attr nao definido, fica sempre inactivo
                        IdAttribute = "";
                    }
                    else
                    {
                        // For "1,comCoresId=925" this yields "comCoresId" with the value "925".
                        IdAttribute = usageCfg[1].Substring(0, n);
                        // Values are split on ';' and not trimmed, so "1,color=A;B,exc" gives
                        // IdAttribute "color", Values "A" and "B", and IdExceptionAttribute "exc".
                        var values = usageCfg[1].Substring(n + 1).Split(';');
                        Values = new List<string>(values);
                    }

                }

                if (usageCfg.Length > 2)
                {

                    if (string.IsNullOrEmpty(usageCfg[2].Trim()))
                    {
                        IdExceptionAttribute = "";
                    }
                    else
                    {
                        // A non-blank exception attribute name is stored as written, without
                        // trimming.
                        IdExceptionAttribute = usageCfg[2];
                    }
                }
                else
                {
                    IdExceptionAttribute = "";
                }
            }
            else
            {
                IdExceptionAttribute = "";
            }
        }
    }

}
