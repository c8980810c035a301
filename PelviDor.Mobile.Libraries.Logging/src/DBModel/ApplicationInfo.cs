/*
 * Key-value row for SQLite; Key is the primary key, so each key occurs once.
 */
using SQLite;

namespace PelviDor.Mobile.Libraries.Logging.DBModel
{
    public sealed class ApplicationInfo
    {
        [PrimaryKey]
        public int Key { get; set; }
        public string Value { get; set; }
    }
}
