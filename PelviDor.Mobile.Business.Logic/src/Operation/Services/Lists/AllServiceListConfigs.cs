/*
 * Keeps an in-memory copy of the service list configuration rows from the local store and answers
 * questions about a list definition from that copy. LoadAsync fills the copy, and it is filled
 * again whenever the list changes. Reads and refills go through one lock, and reads get back a
 * snapshot. Each query takes the definition's semicolon-separated config ids and finds the first
 * referenced config whose Command matches a given name, ignoring case. It then reads that config's
 * Parameters as a boolean, as JSON, or as a navigation target.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using PelviDor.Mobile.Business.Entities.Operation.ServiceLists;
using PelviDor.Mobile.Business.Logic.Common;
using PelviDor.Mobile.Libraries.Interfaces.Common;
using PelviDor.Mobile.Resources.Local;
using Newtonsoft.Json;

namespace PelviDor.Mobile.Business.Logic.Operation.Services.Lists
{
    public class AllServiceListConfigs : SyncableEntityList<ServiceListConfig>, IAllServiceListConfigs, IAsyncLoadable
    {
        protected override IResourceAccess<ServiceListConfig> DataAccess { get; }
        /// <summary>
        /// Empty until LoadAsync or a list change has run; its contents are replaced as a whole
        /// under _cacheLock.
        /// </summary>
        private readonly List<ServiceListConfig> _cache = new List<ServiceListConfig>();
        private readonly object _cacheLock = new object();

        public AllServiceListConfigs(Store store) : base(store)
        {
            DataAccess = (store?.ServiceListConfigs) ?? throw new ArgumentNullException(nameof(store.ServiceListConfigs));
        }

        public Task LoadAsync()
        {
            return LoadCacheFromDbAsync();
        }

        protected override async Task OnListChangedAsync()
        {
            await LoadCacheFromDbAsync();
        }

        private async Task LoadCacheFromDbAsync()
        {
            // The query is awaited outside the lock, and only the swap runs under it. Readers also
            // take the lock, so they never see the cache cleared but not yet refilled.
            var list = await DataAccess.SelectAsync();

            lock (_cacheLock)
            {
                _cache.Clear();
                _cache.AddRange(list);
            }
        }

        public IEnumerable<ServiceListConfig> GetConfigsList()
        {
            lock (_cacheLock)
            {
                // Returns a copy, so callers can enumerate it after the lock is released even
                // while a reload runs.
                return _cache.ToList();
            }
        }

        private string GetConfigParameters(string configIds, string configName)
        {
            if (string.IsNullOrWhiteSpace(configIds))
            {
                return string.Empty;
            }

            // Ids are matched ignoring case, so they must be unique ignoring case; a duplicate
            // makes ToDictionary throw.
            var configsDictionary = GetConfigsList()
                .ToDictionary(k => k.Id, v => v, StringComparer.OrdinalIgnoreCase);

            // For "a;b" the ids are checked in order and the first match wins. Spaces are not
            // trimmed, so " b" does not match "b", and empty segments from "a;;b" are simply not
            // found.
            var ids = configIds.Split(';');
            foreach (var configId in ids)
            {
                if (configsDictionary.TryGetValue(configId, out var config))
                {
                    if (config.Command?.Equals(configName, StringComparison.OrdinalIgnoreCase) == true)
                    {
                        // Returned as stored, so it may be null or empty.
                        return config.Parameters;
                    }
                }
            }

            return string.Empty;
        }

        public bool HasManualSort(ServiceListDefinition serviceListDefinition)
        {
            var manualSortCommand = GetConfigParameters(serviceListDefinition?.Configs, "ManualSortCommand");
            // Only text that bool.TryParse accepts counts; a missing command or any other text
            // means false.
            if (bool.TryParse(manualSortCommand, out var result))
            {
                return result;
            }

            return false;
        }

        public ServiceListFieldsConfig GetServiceListFieldsConfig(ServiceListDefinition serviceListDefinition)
        {
            var settingServiceCommandJson = GetConfigParameters(serviceListDefinition?.Configs, "SettingServiceCommand");
            if (!string.IsNullOrEmpty(settingServiceCommandJson))
            {
                // Malformed JSON makes the deserializer throw to the caller.
                return JsonConvert.DeserializeObject<ServiceListFieldsConfig>(settingServiceCommandJson);
            }

            return null;
        }

        public bool NavigateToPendingServicesOnPushNotification(ServiceListDefinition serviceListDefinition)
        {
            // This check and the next read the same command, so at most one of them is true for a
            // given definition.
            if ((GetConfigParameters(serviceListDefinition?.Configs, "NavigateFromPushCommand")?.Equals("PendingServices", StringComparison.OrdinalIgnoreCase) == true))
            {
                return true;
            }

            return false;
        }

        public bool NavigateToServicesLateOnPushNotification(ServiceListDefinition serviceListDefinition)
        {
            if ((GetConfigParameters(serviceListDefinition?.Configs, "NavigateFromPushCommand")?.Equals("ServicesLate", StringComparison.OrdinalIgnoreCase) == true))
            {
                return true;
            }

            return false;
        }

        protected override IDictionary<Guid, Byte[]> GetRowversionDictionary(List<ServiceListConfig> list) => list.ToDictionary(s => s.RecordUID, s => s.RowVersion);
    }
}
