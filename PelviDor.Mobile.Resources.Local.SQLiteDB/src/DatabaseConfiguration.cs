/*
 * Holds fixed settings for the local SQLite database: its file name and relative path, the
 * creation script read from resources, the target schema version, and the SQL that reads and
 * writes that version in the ApplicationInfo row with key 1.
 */
using System.Collections.Generic;
using PelviDor.Mobile.Resources.Local.SQLiteDB.Properties;

namespace PelviDor.Mobile.Resources.Local.SQLiteDB
{
    public static class DatabaseConfiguration
    {
        public static string DatabaseCreationScript
        {
            get { return Properties.Resources.DatabaseCreationScript; }
        }
        public static string DatabaseName
        {
            get { return "PelviDor_SQLite.db"; }
        }
        public static string DefaultDbPath
        {
            // Relative path, for example "Database/PelviDor_SQLite.db".
            get { return $"Database/{DatabaseName}"; }
        }
        public static string SelectVersionCommand
        {
            get { return "SELECT value FROM ApplicationInfo WHERE key = 1"; }
        }
        public static string UpdateVersionCommand
        {
            // {0} is a format placeholder that must be filled with the new version number, for
            // example with string.Format.
            get { return "UPDATE ApplicationInfo SET value = {0} WHERE key = 1"; }
        }
        public static string InsertVersionCommand
        {
            // The version is interpolated on every read, so with version 131 this yields VALUES
            // (1, 131).
            get { return $"INSERT INTO ApplicationInfo (key, value) VALUES (1, {DatabaseVersion})"; }
        }
        public static int DatabaseVersion
        {
            get { return 131; }
        }
        /// <summary>
        /// Starts empty; each entry maps an integer key to script text.
        /// </summary>
        public static readonly IDictionary<int, string> DiferentialScripts = new Dictionary<int, string>();
    }
}
