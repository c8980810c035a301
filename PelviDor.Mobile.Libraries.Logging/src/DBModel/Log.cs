/*
 * Log entry row for SQLite, keyed by a Guid; category and type are stored as plain integers and
 * the exception as text.
 */
using SQLite;
using System;

namespace PelviDor.Mobile.Libraries.Logging.DBModel
{
    public sealed class Log
    {
        [PrimaryKey]
        public Guid Id { get; set; }
        public string Description { get; set; }
        public DateTime Date { get; set; }
        public int Category { get; set; }
        public int Type { get; set; }
        public string Exception { get; set; }
    }
}
