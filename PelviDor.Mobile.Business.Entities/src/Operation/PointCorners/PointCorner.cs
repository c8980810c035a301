using System;

namespace PelviDor.Mobile.Business.Entities.Operation.PointCorners
{
    /// <summary>
    /// Point-corner reference data linked to a root type and code.
    /// </summary>
    public class PointCorner
    {
        /// <summary>
        /// Corner identifier
        /// </summary>
        public Guid Id { get; set; }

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
        /// Gets or sets the type of the root.
        /// </summary>
        /// <value>
        /// The type of the root.
        /// </value>
        public string RootType { get; set; }

        /// <summary>
        /// Gets or sets the code of the root.
        /// </summary>
        /// <value>
        /// The code of the root.
        /// </value>
        public string RootCode { get; set; }

        /// <summary>
        /// The spelling differs from RecordUID in other entities, so name-based mapping must use
        /// this exact casing.
        /// </summary>
        public Guid RecordUid { get; set; }

        public byte[] Rowversion { get; set; }
    }
}
