using System;

namespace PelviDor.Mobile.Business.Entities.Operation.Routes
{
    /// <summary>
    /// Platform reference data, versioned by RowVersion.
    /// </summary>
    public class Platform
    {
        /// <summary>
        /// Platform Id
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// Platform description
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Platform code
        /// </summary>
        public string Code { get; set; }

        /// <summary>
        /// Platform short name
        /// </summary>
        public string ShortName { get; set; }
        /// <summary>
        /// Record identity and version used to synchronise this row.
        /// </summary>
        public Guid RecordUID { get; set; }
        public byte[] RowVersion { get; set; }
    }
}
