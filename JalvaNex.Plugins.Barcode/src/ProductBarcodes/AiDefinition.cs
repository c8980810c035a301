/*
 * Describes one application identifier: its code, description, kind and allowed length range. The
 * static factories build each kind. Single-size kinds go through Length, which copies one value
 * into both MinLength and MaxLength. Range kinds set MinLength and MaxLength directly, so their
 * Length stays 0.
 */
using System;

namespace JalvaNex.Plugins.Barcode.ProductBarcodes
{
    public class AiDefinition
    {
        public string AI { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// Written only by the Length setter. Setting MinLength or MaxLength afterwards does not
        /// update it, so Length can then disagree with the range.
        /// </summary>
        private short _length;
        /// <summary>
        /// Setting Length overwrites MinLength and MaxLength, so assigning Length after a range
        /// collapses the range to one value.
        /// </summary>
        public short Length
        {
            get { return _length; }
            set
            {
                _length = value;
                MinLength = value;
                MaxLength = value;
            }
        }
        public short MinLength { get; set; }
        public short MaxLength { get; set; }
        public AiKindEnum AiKind { get; set; }
        
        /// <summary>
        /// FixedLength is 0, so an instance built without setting AiKind counts as fixed-length.
        /// </summary>
        public enum AiKindEnum
        {
            FixedLength = 0, Delimited, DynamicLength, DecimalQuantity, Date, DateTime
        }

        public static AiDefinition GetDateAI(string ai, string description)
        {
            // Date fields are 6 characters long and date-time fields 10.
            return new AiDefinition { AI = ai, AiKind = AiKindEnum.Date, Description = description, Length = 6 };
        }
        public static AiDefinition GetDateTimeAI(string ai, string description)
        {
            return new AiDefinition { AI = ai, AiKind = AiKindEnum.DateTime, Description = description, Length = 10 };
        }
        
        public static AiDefinition GetFixedLenghtAI(string ai, string description, short length)
        {
            return new AiDefinition { AI = ai, AiKind = AiKindEnum.FixedLength, Description = description, Length = length };
        }
        public static AiDefinition GetDynamicLenghtAI(string ai, string description, short minLength, short maxLength)
        {
            // Only MinLength and MaxLength are set; Length stays 0 for range-based definitions.
            return new AiDefinition { AI = ai, AiKind = AiKindEnum.DynamicLength, Description = description, MinLength = minLength, MaxLength = maxLength };
        }
        /// <summary>
        /// Built the same way as the dynamic-length factory; only AiKind tells the two apart.
        /// </summary>
        public static AiDefinition GetDelimitedAI(string ai, string description, short minLength, short maxLength)
        {
            return new AiDefinition { AI = ai, AiKind = AiKindEnum.Delimited, Description = description, MinLength = minLength, MaxLength = maxLength };
        }
        /// <summary>
        /// Called with just ai and description, this gives Length, MinLength and MaxLength all
        /// equal to 6.
        /// </summary>
        public static AiDefinition GetDecimalQuantityAI(string ai, string description, short length = 6)
        {
            return new AiDefinition { AI = ai, AiKind = AiKindEnum.DecimalQuantity, Description = description, Length = length };
        }
        /// <summary>
        /// Unlike the other overload, Length stays 0 here, so callers that read the size should use
        /// MinLength and MaxLength.
        /// </summary>
        public static AiDefinition GetDecimalQuantityAI(string ai, string description, short minLength, short maxLength)
        {
            return new AiDefinition { AI = ai, AiKind = AiKindEnum.DecimalQuantity, Description = description, MinLength = minLength, MaxLength = maxLength };
        }
        
    }
}
