/*
 * SQLite row holding one string Value per integer primary Key.
 */
using SQLite;

namespace PelviDor.Mobile.Resources.Local.SQLiteDB.DBModel
{
    public sealed class ApplicationInfo
    {
        [PrimaryKey]
        public int Key { get; set; }

        public string Value { get; set; }
    }
}
