using System;

namespace PelviDor.Mobile.Business.Entities.Operation.PointCorners
{
    /// <summary>
    /// A corner state with an action, an order and a G3 code.
    /// </summary>
    public class PointCornerState
    {
        /// <summary>
        /// Corner identifier
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// Corner point type
        /// </summary>
        public string PointType { get; set; }

        /// <summary>
        /// Corner action
        /// </summary>
        public int Action { get; set; }

        /// <summary>
        /// Corner description
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Corner source
        /// </summary>
        public bool Source { get; set; }

        /// <summary>
        /// Corner visual order
        /// </summary>
        public int Order { get; set; }

        /// <summary>
        /// Corner equivalent G3 code
        /// </summary>
        public string G3Code { get; set; }

        /// <summary>
        /// Corner record uid
        /// </summary>
        public Guid RecordUid { get; set; }

        /// <summary>
        /// Corner row version
        /// </summary>
        public byte[] Rowversion { get; set; }
    }
}
