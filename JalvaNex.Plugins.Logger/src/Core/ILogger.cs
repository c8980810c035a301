using System.Collections.Generic;
using System.Threading.Tasks;
using JalvaNex.Plugins.Storage.Core;

namespace JalvaNex.Plugins.Logger.Core
{
    /// <summary>
    /// Where the app's log files are kept.
    /// </summary>
    public interface ILogger
    {
        /// <summary>
        /// The logs folder, relative to the app's data folder.
        /// </summary>
        string LogBasePath { get; }

        /// <summary>
        /// The logs folder's absolute path.
        /// </summary>
        string LogBaseNativePath { get; }

        /// <summary>
        /// The files now in the logs folder.
        /// </summary>
        Task<IEnumerable<IFileInfo>> GetExistingLogsAsync();
    }
}
