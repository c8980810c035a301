/*
 * Android implementation of the analyzer that forwards info messages to App Center Analytics as
 * events and errors to Crashes.TrackError. Every logging method runs through one guard that first
 * awaits App Center's enabled flag, so logging fails rather than silently dropping data when the
 * SDK is disabled.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using JalvaNex.Plugins.Analyzer.Core;
using JalvaNex.Plugins.Analyzer.Core.Exceptions;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;

namespace JalvaNex.Plugins.Analyzer.Droid
{
    public sealed class Analyzer : IAnalyzer
    {
        private const int DetailsMaxLength = 64;
        private const int MaxInnerExceptionsCount = 10;
        private const string ErrorEventName = "Error";

        public Task<bool> IsInitializedAsync()
        {
            return AppCenter.IsEnabledAsync();
        }

        public Task<bool> IsCrashesEnabledAsync()
        {
            return Crashes.IsEnabledAsync();
        }

        public Task<bool> IsAnalyticsEnabledAsync()
        {
            return Analytics.IsEnabledAsync();
        }

        public Task LogInfoAsync(string message)
        {
            return SafeAnalyzerExecuteAsync(() => Analytics.TrackEvent(message));
        }

        public Task LogInfoAsync(string message, IDictionary<string, string> details)
        {
            return SafeAnalyzerExecuteAsync(() => Analytics.TrackEvent(message, details));
        }

        public Task LogErrorAsync(Exception ex)
        {
            return SafeAnalyzerExecuteAsync(() => Crashes.TrackError(ex));
        }

        /// <summary>
        /// A caller-supplied dictionary is modified in place, and any existing "message" key is
        /// overwritten; a null or empty message adds nothing.
        /// </summary>
        public Task LogErrorAsync(Exception ex, string message, IDictionary<string, string> details = null)
        {
            return SafeAnalyzerExecuteAsync(
                () => {
                    if (details == null)
                        details = new Dictionary<string, string>();
                    if (!string.IsNullOrEmpty(message))
                        details["message"] = message;
                    Crashes.TrackError(ex, details);
                });
        }

        /// <summary>
        /// Because this method is async, the NotInitializedException does not throw at the call
        /// site but faults the returned task, so callers see it only when awaiting.
        /// </summary>
        private async Task SafeAnalyzerExecuteAsync(Action action)
        {
            if (await IsInitializedAsync())
                action();
            else
                throw new NotInitializedException("Analyzer not initialized");
        }
    }
}
