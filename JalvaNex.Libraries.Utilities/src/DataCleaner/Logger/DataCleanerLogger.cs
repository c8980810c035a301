/*
 * Default logger: Error forwards to Trace, which does nothing, so overriding Trace captures both
 * levels.
 */
namespace JalvaNex.Libraries.Utilities.DataCleaner.Logger
{
    public class DataCleanerLogger : IDataCleanerLogger
    {
        public void Error(string log)
        {
            Trace(log);
        }

        public virtual void Trace(string log)
        {
            
        }
    }
}
