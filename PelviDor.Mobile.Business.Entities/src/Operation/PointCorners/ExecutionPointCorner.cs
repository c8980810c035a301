using System;

namespace PelviDor.Mobile.Business.Entities.Operation.PointCorners
{
    /// <summary>
    /// A point corner used during execution, with its G3 code equivalents.
    /// </summary>
    public class ExecutionPointCorner
    {
        /// <summary>
        /// Corner identifier
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// Corner type
        /// </summary>
        public string Type { get; set; }

        /// <summary>
        /// Corner code name
        /// </summary>
        public string Code { get; set; }

        /// <summary>
        /// Corner name
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Corner visual order
        /// </summary>
        public int Order { get; set; }

        /// <summary>
        /// Corner equivalent G3 code
        /// </summary>
        public string G3Code { get; set; }

        /// <summary>
        /// G3 code used when the service is partial.
        /// </summary>
        public string PartialServiceG3Code { get; set; }
    }
}
