/*
 * Holds all settings in memory as one PelviDorConfiguration that starts empty, so LoadAsync must
 * run first or every getter returns its default. All writes go through ChangeAsync, which takes an
 * AsyncLock, applies the change to the live object and saves the whole configuration, so each save
 * holds every value. Getters read the in-memory attributes directly, without the lock and without
 * I/O. Values are stored as strings: ints and dates are written in invariant culture and the
 * round-trip format, so they parse back the same under any device locale.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using JalvaNex.Libraries.Utilities.Collections;
using JalvaNex.Plugins.Storage.Core;
using PelviDor.Mobile.Business.Entities.Common;
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Business.Entities.UserManagement;
using PelviDor.Mobile.Libraries.Interfaces.Resources.Configuration;
using PelviDor.Mobile.Resources.Configuration;
using Newtonsoft.Json;
using Nito.AsyncEx;

namespace PelviDor.Mobile.Business.Logic.Configuration
{
    /// <summary>
    /// The device's stored settings: a <see cref="PelviDorConfiguration"/> whose device attributes
    /// hold the device-wide values and whose per-user entries (<see cref="DeviceConfiguration.OpenUserKey"/>)
    /// hold each user's values. It is kept as JSON in the app data folder and written again after
    /// every change.
    /// </summary>
    public class ConfigurationService : IConfigurationService
    {
        #region Constants

        /// <summary>
        /// Both LoadAsync and ChangeAsync use this one file name, so renaming it makes a stored
        /// configuration invisible.
        /// </summary>
        public const string ConfigurationFileName = "PelviDorConfiguration.json";

        private const string LastDBPathKey = "LastDBPath";
        private const string MainDBPathKey = "MainDBPath";
        private const string LastFileCheckKey = "LastFileCheck";
        private const string LastTimeCheckKey = "LastTimeCheck";
        /// <summary>
        /// This key is a prefix with the list id appended, so list "A" is stored under
        /// "ServicesVisibleFields_A".
        /// </summary>
        private const string ServicesVisibleFieldsKey = "ServicesVisibleFields_";
        private const string SleepTimeoutKey = "SleepTimeout";
        private const string TerminalValidationKey = "TerminalValidation";
        private const string ValidESNKey = "ValidESN";
        private const string AppVersionKey = "AppVersion";
        private const string LastUserKey = "LastUser";
        private const string UpdateStateKey = "UpdateState";
        private const string UserKey = "User";
        private const string PushRegistrationIDKey = "PushRegistrationID";
        private const string IsRegisteredForPushKey = "IsRegisteredForPush";
        private const string ServicesOrderKey = "ServicesOrder";
        private const string HasManualOrderKey = "HasManualOrder";
        private const string RememberPickingsAssignmentsKey = "RememberPickingsAssignments";
        private const string RememberDeliveriesAssignmentsKey = "RememberDeliveriesAssignments";
        private const string LastLoggedUsersIdsKey = "LastLoggedUsersIds";
        private const string LastCurrentMainPageRecordKey = "LastCurrentMainPageRecord";
        private const string SelectedOperationTypesKey = "SelectedOperationTypes";
        /// <summary>
        /// The routing keys are always written together by SetRoutingApiUsageAsync.
        /// </summary>
        private const string RoutingApiLastUseKey = "RoutingApiLastUse";
        private const string RoutingApiUsageCountKey = "RoutingApiUsageCount";

        /// <summary>
        /// How many user ids the last logged users list keeps.
        /// </summary>
        private const int MaxLastLoggedUsers = 10;

        #endregion Constants

        #region Attributes

        private readonly IStorageManager _storageManager;
        /// <summary>
        /// Serializes LoadAsync and every ChangeAsync, so two saves never interleave and a load
        /// cannot replace _configuration during a change. Nito's AsyncLock is not reentrant, so a
        /// change action must never call ChangeAsync itself.
        /// </summary>
        private readonly AsyncLock _lock = new AsyncLock();
        /// <summary>
        /// LoadAsync replaces this whole object, and the getters return defaults until then.
        /// </summary>
        private PelviDorConfiguration _configuration = new PelviDorConfiguration();
        /// <summary>
        /// LoadAsync fills this from the stored value directly, so loading never raises
        /// UpdateStarted.
        /// </summary>
        private UpdateStateEnum _updateState;

        #endregion Attributes

        #region Constructors

        public ConfigurationService(IStorageManager storageManager)
        {
            _storageManager = storageManager ?? throw new ArgumentNullException(nameof(storageManager));
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Creates the DeviceConfiguration when a fresh or deserialized configuration has none, so
        /// callers never need a null check on Configuration.
        /// </summary>
        private AttributeList DeviceAttributes
        {
            get
            {
                if (_configuration.Configuration == null)
                {
                    _configuration.Configuration = new DeviceConfiguration();
                }
                return _configuration.Configuration.SafeAttributes;
            }
        }

        /// <summary>
        /// This and ProcessCompleteResult live only on the service, not in _configuration, so they
        /// are never saved.
        /// </summary>
        public ProcessImageInfo ImageInfo { get; set; }

        public int ProcessCompleteResult { get; set; }

        /// <summary>
        /// Setting it raises UpdateStarted (it is not stored; use SetUpdateStateAsync for that).
        /// </summary>
        public UpdateStateEnum UpdateState
        {
            get => _updateState;
            set
            {
                _updateState = value;
                // Raised on the setter's thread with the new value, even when it equals the old
                // one.
                UpdateStarted?.Invoke(value);
            }
        }

        public event UpdateStartedDelegate UpdateStarted;

        #endregion Properties

        #region Load and save

        /// <summary>
        /// Reads the configuration file; a missing or unreadable one leaves an empty configuration.
        /// </summary>
        public async Task LoadAsync()
        {
            using (await _lock.LockAsync())
            {
                // A null or empty result skips deserialization and leads to a fresh configuration
                // below.
                var json = await _storageManager.TryReadTextFileAsync(StorageLocation.AppData, ConfigurationFileName);
                PelviDorConfiguration configuration = null;
                if (!string.IsNullOrEmpty(json))
                {
                    try
                    {
                        // Newtonsoft returns null for the JSON text "null", and the fallback below
                        // covers that case too.
                        configuration = JsonConvert.DeserializeObject<PelviDorConfiguration>(json);
                    }
                    catch (JsonException)
                    {
                        // Only malformed JSON is absorbed; storage or other exceptions reach the
                        // caller with the lock released.
                        configuration = null;
                    }
                }

                _configuration = configuration ?? new PelviDorConfiguration();
                // A missing or non-integer update state reads as UpdateStateEnum.Update.
                _updateState = (UpdateStateEnum)GetInt(DeviceAttributes, UpdateStateKey, (int)UpdateStateEnum.Update);
            }
        }

        /// <summary>
        /// The parameter c is the same object as _configuration; the callers reach it through
        /// DeviceAttributes or UserAttributes instead. If the write throws, the change stays in
        /// memory, so memory and file differ until the next successful change.
        /// </summary>
        private async Task ChangeAsync(Action<PelviDorConfiguration> change)
        {
            using (await _lock.LockAsync())
            {
                change(_configuration);
                await _storageManager.WriteFileAsync(StorageLocation.AppData, StorageMode.Overwrite, ConfigurationFileName, JsonConvert.SerializeObject(_configuration));
            }
        }

        private Task SetDeviceValueAsync(string key, string value)
        {
            return ChangeAsync(c => DeviceAttributes.SetValue(key, value));
        }

        private Task SetUserValueAsync(string user, string key, string value)
        {
            return ChangeAsync(c => UserAttributes(user).SetValue(key, value));
        }

        /// <summary>
        /// Creates the DeviceConfiguration when missing, as DeviceAttributes does, then returns the
        /// attributes of the entry OpenUserKey gives for the user.
        /// </summary>
        private AttributeList UserAttributes(string user)
        {
            if (_configuration.Configuration == null)
            {
                _configuration.Configuration = new DeviceConfiguration();
            }
            return _configuration.Configuration.OpenUserKey(user).SafeAttributes;
        }

        private static int GetInt(AttributeList attributes, string key, int defaultValue)
        {
            // A missing key reads as "", which fails to parse and gives the default. For example
            // "42" gives 42, while "4.2" or "abc" gives defaultValue.
            return int.TryParse(attributes.GetValue(key, ""), NumberStyles.Integer, CultureInfo.InvariantCulture, out var value) ? value : defaultValue;
        }

        private static DateTime GetDate(AttributeList attributes, string key)
        {
            // Missing or unparsable values give DateTime.MinValue. RoundtripKind keeps the Kind
            // written by the "o" format, so a UTC date comes back as UTC.
            return DateTime.TryParse(attributes.GetValue(key, ""), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out var value) ? value : DateTime.MinValue;
        }

        /// <summary>
        /// The "o" round-trip format keeps fractional seconds and the Kind or offset, which GetDate
        /// parses back exactly.
        /// </summary>
        private static string FormatDate(DateTime date) => date.ToString("o", CultureInfo.InvariantCulture);

        private static string FormatInt(int value) => value.ToString(CultureInfo.InvariantCulture);

        #endregion Load and save

        #region Main DB

        public string GetLastDBPath(string defaultPath) => DeviceAttributes.GetValue(LastDBPathKey, defaultPath);

        public string GetMainDBPath(string defaultPath) => DeviceAttributes.GetValue(MainDBPathKey, defaultPath);

        public Task SetLastDBPathAsync(string location) => SetDeviceValueAsync(LastDBPathKey, location);

        public Task SetLastFileCheckAsync(DateTime date) => SetDeviceValueAsync(LastFileCheckKey, FormatDate(date));

        public Task SetLastTimeCheckAsync(DateTime date) => SetDeviceValueAsync(LastTimeCheckKey, FormatDate(date));

        /// <summary>
        /// A synchronous read wrapped in a completed task.
        /// </summary>
        public Task<DateTime> GetLastFileCheckAsync() => Task.FromResult(GetDate(DeviceAttributes, LastFileCheckKey));

        public Task<DateTime> GetLastTimeCheckAsync() => Task.FromResult(GetDate(DeviceAttributes, LastTimeCheckKey));

        /// <summary>
        /// After the key is deleted, GetLastFileCheckAsync returns DateTime.MinValue again.
        /// </summary>
        public Task ResetLastFileCheckAsync() => ChangeAsync(c => DeviceAttributes.DeleteValue(LastFileCheckKey));

        #endregion Main DB

        #region Services

        /// <summary>
        /// Null when the user never chose the fields of that list.
        /// </summary>
        public List<string> GetServicesVisibleFields(string user, string listId)
        {
            var value = UserAttributes(user).GetValue(ServicesVisibleFieldsKey + listId, null);
            // Empty entries are dropped, so a saved empty list reads back as an empty list, not
            // null. Ids must not contain ';', or they split into two.
            return value == null ? null : value.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).ToList();
        }

        public Task SetServicesVisibleFieldsAsync(string user, string listId, List<string> fieldsIds)
        {
            // A null list is saved as "", which reads back as an empty list.
            return SetUserValueAsync(user, ServicesVisibleFieldsKey + listId, string.Join(";", fieldsIds ?? new List<string>()));
        }

        #endregion Services

        #region Configuration

        public int GetSleepTimeout() => GetInt(DeviceAttributes, SleepTimeoutKey, 0);

        /// <summary>
        /// 0 (no TerminalValidationEnum member) until a validation is stored.
        /// </summary>
        public int GetTerminalValidation() => GetInt(DeviceAttributes, TerminalValidationKey, 0);

        /// <summary>
        /// config is used as the raw key, so it shares the device keys above; passing "LastUser"
        /// reads the last user.
        /// </summary>
        public Task<string> GetConfigValueAsync(string config, string defaultValue) => Task.FromResult(DeviceAttributes.GetValue(config, defaultValue));

        public Task<string> GetUserConfigValueAsync(string user, string config, string defaultValue) => Task.FromResult(UserAttributes(user).GetValue(config, defaultValue));

        /// <summary>
        /// With keepPreviousValue, a value already stored for the key is kept.
        /// </summary>
        public Task SetUserConfigValueAsync(string user, string config, string value, bool keepPreviousValue)
        {
            return ChangeAsync(c =>
            {
                var attributes = UserAttributes(user);
                // The check and the write run inside one locked change, so concurrent calls with
                // keepPreviousValue cannot both write.
                if (!keepPreviousValue || !attributes.ContainsKey(config))
                {
                    attributes.SetValue(config, value);
                }
            });
        }

        /// <summary>
        /// With keepPreviousValue, a value already stored for the key is kept.
        /// </summary>
        public Task SetConfigValueAsync(string config, string value, bool keepPreviousValue)
        {
            return ChangeAsync(c =>
            {
                // The key's existence is tested under the lock, so the first stored value wins
                // when callers pass keepPreviousValue.
                if (!keepPreviousValue || !DeviceAttributes.ContainsKey(config))
                {
                    DeviceAttributes.SetValue(config, value);
                }
            });
        }

        /// <summary>
        /// The bool default is what an unset key reads as.
        /// </summary>
        public bool GetValidESN() => DeviceAttributes.GetValue(ValidESNKey, false);

        public Task SetValidESNAsync(bool valid) => ChangeAsync(c => DeviceAttributes.SetValue(ValidESNKey, valid));

        public Task SetAppVersionAsync(string version) => SetDeviceValueAsync(AppVersionKey, version);

        public Task SetTerminalValidationAsync(int value) => SetDeviceValueAsync(TerminalValidationKey, FormatInt(value));

        #endregion Configuration

        #region Last User

        /// <summary>
        /// Returns an empty string, not null, when no user was stored.
        /// </summary>
        public string GetLastUser() => DeviceAttributes.GetValue(LastUserKey, "");

        public Task SetLastUserAsync(string user) => SetDeviceValueAsync(LastUserKey, user);

        /// <summary>
        /// The ids of the last users logged in on the device, most recent first, ';' separated.
        /// </summary>
        public string GetLastLoggedUsersIds() => DeviceAttributes.GetValue(LastLoggedUsersIdsKey, "");

        /// <summary>
        /// Puts the id first in the list (once) and keeps the last ten.
        /// </summary>
        public Task SetLastLoggedUsersIds(string id)
        {
            return ChangeAsync(c =>
            {
                // The list is read inside the locked change, so the read, edit and write stay
                // atomic. Every copy of id is removed before it is inserted at the front: stored
                // "b;a;c" with id "a" becomes "a;b;c". With ten ids stored and a new one added,
                // Take drops the last.
                var ids = GetLastLoggedUsersIds().Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Where(i => i != id).ToList();
                ids.Insert(0, id);
                DeviceAttributes.SetValue(LastLoggedUsersIdsKey, string.Join(";", ids.Take(MaxLastLoggedUsers)));
            });
        }

        #endregion Last User

        #region Update State

        public Task SetUpdateStateAsync(UpdateStateEnum updateState)
        {
            // The event fires before the value is written, and it still fires if the write then
            // fails.
            UpdateState = updateState;
            return SetDeviceValueAsync(UpdateStateKey, FormatInt((int)updateState));
        }

        #endregion Update State

        #region Credentials

        /// <summary>
        /// The user stored last, or null.
        /// </summary>
        public UserInfo GetUser()
        {
            var json = DeviceAttributes.GetValue(UserKey, null);
            // Gives a new, empty UserInfo when nothing is stored. Stored JSON "null" gives null,
            // and malformed JSON throws JsonException.
            return string.IsNullOrEmpty(json) ? new UserInfo() : JsonConvert.DeserializeObject<UserInfo>(json);
        }

        /// <summary>
        /// GetUser treats a null or empty stored value as no user.
        /// </summary>
        public Task SetUserAsync(UserInfo user) => SetDeviceValueAsync(UserKey, user == null ? null : JsonConvert.SerializeObject(user));

        #endregion Credentials

        #region Registration ID

        public string GetPushRegistrationID() => DeviceAttributes.GetValue(PushRegistrationIDKey, "");

        public Task SetPushRegistrationIDAsync(string registrationID) => SetDeviceValueAsync(PushRegistrationIDKey, registrationID);

        #endregion Registration ID

        #region Settings

        public bool GetIsRegisteredForPush() => DeviceAttributes.GetValue(IsRegisteredForPushKey, false);

        public Task SetIsRegisteredForPushAsync(bool isRegistered) => ChangeAsync(c => DeviceAttributes.SetValue(IsRegisteredForPushKey, isRegistered));

        #endregion Settings

        #region Operations

        /// <summary>
        /// The user's services order (a ServicesOrderEnum value); ServicesOrderEnum.None when the
        /// user has none stored.
        /// </summary>
        public int GetServicesOrder(string user) => GetInt(UserAttributes(user), ServicesOrderKey, (int)ServicesOrderEnum.None);

        /// <summary>
        /// The services order is stored per user, while HasManualOrder below is stored for the
        /// whole device.
        /// </summary>
        public Task SetServicesOrderAsync(string user, int servicesOrder) => SetUserValueAsync(user, ServicesOrderKey, FormatInt(servicesOrder));

        public bool GetHasManualOrder() => DeviceAttributes.GetValue(HasManualOrderKey, false);

        public Task SetHasManualOrderAsync(bool hasManualOrder) => ChangeAsync(c => DeviceAttributes.SetValue(HasManualOrderKey, hasManualOrder));

        public bool GetRememberPickingsAssignments() => DeviceAttributes.GetValue(RememberPickingsAssignmentsKey, false);

        public Task SetRememberPickingsAssignmentsAsync(bool rememberPickingsAssignments) => ChangeAsync(c => DeviceAttributes.SetValue(RememberPickingsAssignmentsKey, rememberPickingsAssignments));

        public bool GetRememberDeliveriesAssignments() => DeviceAttributes.GetValue(RememberDeliveriesAssignmentsKey, false);

        public Task SetRememberDeliveriesAssignmentsAsync(bool rememberDeliveriesAssignments) => ChangeAsync(c => DeviceAttributes.SetValue(RememberDeliveriesAssignmentsKey, rememberDeliveriesAssignments));

        #endregion Operations

        #region My Pickings and Deliveries

        /// <summary>
        /// Returns 0 when nothing is stored or the stored text is not an integer.
        /// </summary>
        public int GetLastCurrentMainPageRecord() => GetInt(DeviceAttributes, LastCurrentMainPageRecordKey, 0);

        public Task SetLastCurrentPageMainRecord(int index) => SetDeviceValueAsync(LastCurrentMainPageRecordKey, FormatInt(index));

        #endregion My Pickings and Deliveries

        #region Selected Operation Types

        /// <summary>
        /// Returned as stored, or empty when unset; this class does not parse it.
        /// </summary>
        public Task<string> GetSelectedOperationTypesAsync() => Task.FromResult(DeviceAttributes.GetValue(SelectedOperationTypesKey, ""));

        public Task SetSelectedOperationTypesAsync(string ids) => SetDeviceValueAsync(SelectedOperationTypesKey, ids);

        #endregion Selected Operation Types

        #region Routing API Usage

        public (DateTime lastUseDate, int UsageCount) GetRoutingApiUsage()
        {
            // Each half falls back on its own: a missing date gives DateTime.MinValue and a
            // missing count gives 0.
            return (GetDate(DeviceAttributes, RoutingApiLastUseKey), GetInt(DeviceAttributes, RoutingApiUsageCountKey, 0));
        }

        public Task SetRoutingApiUsageAsync(DateTime lastUseDate, int UsageCount)
        {
            // Date and count are set in one change, so a single write saves both.
            return ChangeAsync(c =>
            {
                DeviceAttributes.SetValue(RoutingApiLastUseKey, FormatDate(lastUseDate));
                DeviceAttributes.SetValue(RoutingApiUsageCountKey, FormatInt(UsageCount));
            });
        }

        #endregion Routing API Usage
    }
}
