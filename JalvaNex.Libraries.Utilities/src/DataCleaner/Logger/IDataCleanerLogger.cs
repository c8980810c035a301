/*
 * Logging sink with separate trace and error messages for data cleaning.
 */
namespace JalvaNex.Libraries.Utilities.DataCleaner.Logger
{
    public interface IDataCleanerLogger
    {
        void Trace(string log);
        void Error(string log);
    }
}
