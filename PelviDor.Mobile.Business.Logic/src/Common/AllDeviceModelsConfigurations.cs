/*
 * Keeps an in-memory list of device model configurations mirrored in the local store, and applies
 * the configuration that matches the current device. LoadAsync fills the list from the store. The
 * ISyncable methods then change the list and the store together, and most of them call
 * ConfigureDeviceAsync afterwards so the scanner repository gets the full list and the matching
 * entry's custom keys are configured. Every method shares the list, so LoadAsync must run before
 * the others, which assume it is not null.
 */
using PelviDor.Mobile.Business.Entities.Common;
using PelviDor.Mobile.Business.Logic.Sync;
using PelviDor.Mobile.Libraries.Interfaces.Operation.Reference;
using PelviDor.Mobile.Libraries.Logging;
using PelviDor.Mobile.Libraries.Utilities;
using PelviDor.Mobile.Resources.Local;
using JalvaNex.Libraries.Utilities.Extensions;
using JalvaNex.Plugins.Device.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using PelviDor.Mobile.Libraries.Interfaces.Device;
using PelviDor.Mobile.Libraries.Interfaces.Operation;

namespace PelviDor.Mobile.Business.Logic.Common
{
    public class AllDeviceModelsConfigurations : ISyncable<DeviceModelConfiguration>, IDeviceModelsConfigurationsList
    {
        /// <summary>
        /// Cache of all configurations. LoadAsync replaces it, the sync methods edit it in place,
        /// and GetDeviceModelConfigurationsAsync hands it out directly.
        /// </summary>
        private List<DeviceModelConfiguration> _allDeviceModelConfigurations;

        private IEnumerable<PropertyInfo> _propertyList;

        protected IResourceAccess<DeviceModelConfiguration> DataAccess { get; }

        protected IAlvivoScannersRepository ScannersRepository { get; }

        protected IDeviceKeysManager DeviceKeysManager { get; }

        protected IDevice Device { get; }

        public AllDeviceModelsConfigurations(Store localStore,
            IAlvivoScannersRepository scannersRepository, IDevice device, IDeviceKeysManager deviceKeysManager)
        {
            DataAccess = localStore.DeviceModelsConfigurations ?? throw new ArgumentNullException(nameof(localStore.DeviceModelsConfigurations));
            ScannersRepository = scannersRepository ?? throw new ArgumentNullException(nameof(scannersRepository));
            DeviceKeysManager = deviceKeysManager ?? throw new ArgumentNullException(nameof(deviceKeysManager));
            Device = device ?? throw new ArgumentNullException(nameof(device));
            // Reflected once here so that both update methods can copy every listed property onto
            // cached instances without repeating the reflection lookup.
            _propertyList = typeof(DeviceModelConfiguration).GetProperties(false, false);
        }

        #region ILoadable

        public async Task LoadAsync()
        {
            try
            {
                // Set to an empty list first so that, if SelectAsync throws, the cache is empty
                // rather than null or left from an earlier load.
                _allDeviceModelConfigurations = new List<DeviceModelConfiguration>();

                _allDeviceModelConfigurations = (await DataAccess.SelectAsync()).ToList();

                await ConfigureDeviceAsync();
            }
            catch (Exception e)
            {
                // Failures are logged and swallowed, so callers never see them; a failure inside
                // ConfigureDeviceAsync leaves the freshly loaded list in place.
                await LoggingManager.Instance.ErrorAsync(e, "AllDeviceModelsConfigurations.LoadAsync");
            }
        }

        #endregion

        #region IDeviceModelsConfigurationsList

        public Task<IEnumerable<DeviceModelConfiguration>> GetDeviceModelConfigurationsAsync()
        {
            // Returns the live list, not a copy, so callers see later sync changes; before
            // LoadAsync has run it is null.
            return Task.FromResult((IEnumerable<DeviceModelConfiguration>)_allDeviceModelConfigurations);
        }

        #endregion

        private async Task ConfigureDeviceAsync()
        {
            var deviceModelsConfigs = await GetDeviceModelConfigurationsAsync();
            await ScannersRepository.SetDeviceModelsConfigurationAsync(deviceModelsConfigs);
            // The first configuration matching the current device wins. If none matches or its
            // CustomKeys is empty, key configuration is skipped, but the repository has still
            // received the full list.
            var myDeviceModelConfig = deviceModelsConfigs.FirstOrDefault(d => CompareToCurrentDevice(d));
            if (myDeviceModelConfig != null && !string.IsNullOrEmpty(myDeviceModelConfig.CustomKeys))
            {
                await DeviceKeysManager.ConfigureKeysAsync(myDeviceModelConfig.CustomKeys);
            }
        }

        private bool CompareToCurrentDevice(DeviceModelConfiguration deviceModelConfig)
        {
            // Manufacturer is compared case-insensitively via ToLower, and Model uses
            // null-conditional calls, so two null models count as equal: a config ("ACME", null)
            // matches a device ("acme", null) but not ("acme", "X1").
            if (deviceModelConfig.Manufacturer.ToLower() == Device.DeviceManufacturer.ToLower())
            {
                if (deviceModelConfig.Model?.ToLower() == Device.DeviceModel?.ToLower())
                {
                    return true;
                }
            }

            return false;
        }

        #region ISyncable

        public async Task<AddOrUpdateEntitiesResponse> AddListOfEntitiesAsync(List<DeviceModelConfiguration> list)
        {
            var excludedItems = new List<Guid>();
            foreach (var device in list)
            {
                // Incoming entries replace cached ones with the same manufacturer and model,
                // ignoring case, rather than matching by RecordUID.
                Func<DeviceModelConfiguration, bool> condition = d => d.Manufacturer.ToLower() == device.Manufacturer.ToLower() && d.Model?.ToLower() == device.Model?.ToLower();
                if (_allDeviceModelConfigurations.Exists(condition))
                {
                    var currentDeviceModelConfig = _allDeviceModelConfigurations.First(condition);
                    var index = _allDeviceModelConfigurations.IndexOf(currentDeviceModelConfig);
                    // The replacement keeps the old entry's position, and when the ids differ the
                    // old stored record is deleted because the upsert below only receives the new
                    // one: cached (Acme, X1, id A) plus incoming (ACME, x1, id B) leaves only B.
                    _allDeviceModelConfigurations[index] = device;
                    if (currentDeviceModelConfig.RecordUID != device.RecordUID)
                    {
                        await DataAccess.DeleteAsync(currentDeviceModelConfig);
                    }
                }
                else
                {
                    _allDeviceModelConfigurations.Add(device);
                }
            }

            await DataAccess.UpdateOrInsertAsync(list);
          
            await ConfigureDeviceAsync();

            // Maps each input RecordUID to its RowVersion; ToDictionary throws if the input
            // repeats a RecordUID.
            return new AddOrUpdateEntitiesResponse(list.ToDictionary(s => s.RecordUID, r => r.RowVersion),
                 excludedItems);
        }

        public async Task<bool> AddNewEntityAsync(DeviceModelConfiguration entity)
        {
            _allDeviceModelConfigurations.Add(entity);

            await DataAccess.InsertAsync(entity);

            await ConfigureDeviceAsync();

            return true;
        }

        public Task RemoveAllEntitiesAsync()
        {
            _allDeviceModelConfigurations.Clear();

            return DataAccess.DeleteAsync();
        }

        public async Task<bool> RemoveEntityAsync(Guid recordUID)
        {
            var device = _allDeviceModelConfigurations.FirstOrDefault(i => i.RecordUID == recordUID);
            if (device == null)
            {
                return false;
            }

            _allDeviceModelConfigurations.Remove(device);

            await DataAccess.DeleteAsync(device);

            return true;
        }

        public async Task<DeleteEntitiesResponse> RemoveListOfEntitiesAsync(List<Guid> list)
        {
            // The join keeps only cached configurations whose RecordUID was requested, and
            // requested ids with no cached match are reported as excluded: a request {A, B} with
            // only A cached deletes A and excludes B.
            var devicesToDelete = _allDeviceModelConfigurations.Join(list, captureType => captureType.RecordUID, recordUid => recordUid, (captureType, recordUid) => captureType).ToList();

            var excludedItems = list.Except(devicesToDelete.Select(s => s.RecordUID)).ToList();

            _allDeviceModelConfigurations.RemoveAll(it => list.Contains(it.RecordUID));

            await DataAccess.DeleteAsync(devicesToDelete);

            return new DeleteEntitiesResponse(devicesToDelete.Select(s => s.RecordUID),
                   
                    excludedItems);
        }

        public async Task<bool> UpdateEntityAsync(DeviceModelConfiguration entity)
        {
            var device = _allDeviceModelConfigurations.Where(i => i.RecordUID == entity.RecordUID).FirstOrDefault();
            if (device == null)
            {
                return false;
            }

            // Values are copied onto the cached instance rather than replacing it, so objects
            // already handed out through GetDeviceModelConfigurationsAsync see the update.
            foreach (var prop in _propertyList)
            {
                var value = prop.GetValue(entity, null);
                prop.SetValue(device, value, null);
            }

            await DataAccess.UpdateAsync(entity);

            await ConfigureDeviceAsync();

            return true;
        }

        public async Task<AddOrUpdateEntitiesResponse> UpdateListOfEntitiesAsync(List<DeviceModelConfiguration> list)
        {
            var excludedItems = new List<Guid>();
            var devicesToUpdate = new List<DeviceModelConfiguration>();
            foreach (var entity in list)
            {
                var device = _allDeviceModelConfigurations.Where(i => i.RecordUID == entity.RecordUID).FirstOrDefault();

                // Ids that are not in the cache are reported as excluded instead of being
                // inserted.
                if (device == null)
                {
                    excludedItems.Add(entity.RecordUID);
                    continue;
                }

                foreach (var prop in _propertyList)
                {
                    var value = prop.GetValue(entity, null);
                    prop.SetValue(device, value, null);
                }

                devicesToUpdate.Add(device);
            }

            // The cached instances, now holding the copied values, are what get stored and
            // reported back.
            await DataAccess.UpdateAsync(devicesToUpdate);

            await ConfigureDeviceAsync();

            return new AddOrUpdateEntitiesResponse(devicesToUpdate.ToDictionary(s => s.RecordUID, r => r.RowVersion),
                 excludedItems);
        }

        #endregion
    }
}
