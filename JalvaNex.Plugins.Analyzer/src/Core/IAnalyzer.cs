/*
 * Platform-neutral contract for reporting informational events and errors, with optional string
 * details, plus queries for whether the overall, crash and analytics services are enabled.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace JalvaNex.Plugins.Analyzer.Core
{
    public interface IAnalyzer
    {
        Task<bool> IsInitializedAsync();
        Task<bool> IsCrashesEnabledAsync();
        Task<bool> IsAnalyticsEnabledAsync();
        Task LogInfoAsync(string message);
        Task LogInfoAsync(string message, IDictionary<string, string> details);
        Task LogErrorAsync(Exception ex);
        Task LogErrorAsync(Exception ex, string message, IDictionary<string, string> details = null);
    }
}
