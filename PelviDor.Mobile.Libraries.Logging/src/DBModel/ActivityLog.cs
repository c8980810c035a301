/*
 * Activity entry whose properties SQLite maps to table columns.
 */
using SQLite;
using System;

namespace PelviDor.Mobile.Libraries.Logging.DBModel
{
    public class ActivityLog
    {
        public Guid Id { get; set; }
        /// <summary>
        /// SQLite skips this property, so rows loaded from the table leave it null.
        /// </summary>
        [Ignore]
        public string Detail { get; set; }
        public string Description { get; set; }
        public DateTime Date { get; set; }
    }
}
