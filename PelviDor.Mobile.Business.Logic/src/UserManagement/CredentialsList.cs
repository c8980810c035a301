/*
 * Keeps an in-memory cache of user credentials keyed by username, mirrors it to a local Store
 * resolved from the MvvmCross IoC container, and after each sync change publishes a
 * collection-changed message on the "credentials" topic. LoadAsync rebuilds the cache from the
 * store. The login methods read the cache and change stored passwords. The sync methods apply
 * incoming records to both cache and store, then publish one message per call listing the affected
 * usernames. Lookups consult only the dictionary, so LoadAsync must run first for them to see
 * stored data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using JalvaNex.Libraries.Utilities.Extensions;
using JalvaNex.Plugins.Notification;
using PelviDor.Mobile.Business.Entities.UserManagement;
using PelviDor.Mobile.Business.Logic.Sync;
using PelviDor.Mobile.Libraries.CustomExceptions;
using PelviDor.Mobile.Libraries.Interfaces.Common.CollectionChanges;
using PelviDor.Mobile.Libraries.Logging;
using PelviDor.Mobile.Resources.Local;

namespace PelviDor.Mobile.Business.Logic.UserManagement
{
    /// <summary>
    /// Dictionary.Add throws on an existing key, so each username can appear only once in the
    /// cache.
    /// </summary>
    public class CredentialsList : Dictionary<string, Credentials>, ISyncable<Credentials>, ICredentialsList
    {
        #region Fields

        /// <summary>
        /// The Where is deferred, so the CanWrite filter runs again each time the sync update
        /// methods enumerate this list.
        /// </summary>
        IEnumerable<PropertyInfo> _propertyList;
        /// <summary>
        /// Resolved in a field initializer, so a Store must be registered in the container before
        /// any instance is constructed.
        /// </summary>
        readonly Store _dataAccess = MvvmCross.Mvx.IoCProvider.Resolve<Store>();

        // If a password has this value as a prefix then a user will be forced to set a new password at the next login
        const string PASSWORD_RESET_PREFIX = "#PASSRESET#";

        #endregion

        #region Services

        protected INotificationService NotificationService { get; }

        #endregion

        #region Constructors

        public CredentialsList(INotificationService notificationService)
        {
            this.NotificationService = notificationService ?? throw new ArgumentNullException(nameof(notificationService));
            _propertyList = typeof(Credentials).GetProperties(false, false).Where(p => p.CanWrite);
        }

        #endregion

        #region ICredentialsList

        /// <summary>
		/// Load all credentials stored on the system
		/// </summary>
		/// <returns></returns>
		public async Task LoadAsync()
        {
            // Clearing first makes a reload replace the cache rather than merge with it.
            Clear();

            var credentials = await _dataAccess.Credentials.SelectAsync();
            // When the store returns several rows with the same username, only the first is
            // cached.
            foreach (var c in credentials.ToArray())
            {
                if (ContainsKey(c.Username) == false)
                {
                    // The profile is replaced with the value ProfileParametersList.GetProfileKey
                    // returns for it before the credential is cached.
                    c.Profile = ProfileParametersList.GetProfileKey(c.Profile);
                    Add(c.Username, c);
                }
            }
        }

        /// <summary>
        /// Check whether credentials passed exist in the system
        /// </summary>
        /// <param name="credential"></param>
        /// <returns></returns>
        public CredentialCheckEnum CredentialExists(Credentials credential)
        {
            // A null Username makes ContainsKey throw ArgumentNullException.
            if (ContainsKey(credential.Username) == false)
                return CredentialCheckEnum.UserNotExists;
            // The cached profile is copied onto the caller's credential before the hash is
            // checked, so a wrong password still sets it.
            credential.Profile = (this[credential.Username]).Profile;
            if (this[credential.Username].PasswordHash != credential.PasswordHash)
                return CredentialCheckEnum.PasswordError;
            else
                return CredentialCheckEnum.Valid;
        }

        /// <summary>
        /// Get any existing credentials in the system for the username supplied
        /// </summary>
        /// <param name="username"></param>
        /// <returns></returns>
        public Credentials GetCredentials(string username)
        {
            // Returns null rather than throwing when the username is not cached.
            return ContainsKey(username) ? this[username] : null;
        }

        /// <summary>
        /// Updates the saved password for the specified user as a prefix + a guid
        /// </summary>
        /// <param name="username"></param>
        /// <returns></returns>
        public Task ResetUserPasswordAsync(string username)
        {
            // The suffix is a new Guid in its default hyphenated format, so the value always
            // differs from the stored one and the update is written whenever the user is cached.
            return UpdateUserPasswordAsync(username, PASSWORD_RESET_PREFIX + Guid.NewGuid());
        }

        /// <summary>
        /// Update a password of a user in the DB
        /// Note this method should only be called during credential validation
        /// </summary>
        /// <param name="username"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        public async Task UpdateUserPasswordAsync(string username, string password)
        {
            try
            {
                // Finds the entry by scanning the values for a matching Username, not by key
                // lookup.
                var credentials = Values.FirstOrDefault(c => c.Username == username);
                // Unknown users and unchanged passwords return without touching the store.
                if (credentials == null || credentials.Password == password)
                    return;

                credentials.Password = password;
                await _dataAccess.Credentials.UpdateAsync(credentials);
            }
            catch (Exception e)
            {
                // Errors are logged and swallowed, so callers cannot tell a failed update from a
                // successful one.
                await LoggingManager.Instance.ErrorAsync(e);
            }
        }

        /// <summary>
        /// Get all the credentials for franchise
        /// </summary>
        /// <param name="franchiseId"></param>
        public async Task<List<Credentials>> GetFrachiseCredentials(string franchiseId)
        {
            try
            {
                List<Credentials> credentialList = new List<Credentials>();
                foreach (var data in this)
                {
                    string username = data.Value.Username;
                    // Only usernames exactly 10 characters long are considered; for example
                    // "ABCDE12345" matches franchiseId "ABCDE", while "ABCDE1234" never matches.
                    if (!username.IsNullOrEmpty() && username.Length == 10)
                    {
                        if (username.Substring(0, 5) == franchiseId)
                        {
                            credentialList.Add(data.Value);
                        }
                    }
                }
                return credentialList;
            }
            catch (Exception e)
            {
                // Any exception is logged and produces an empty list.
                await LoggingManager.Instance.ErrorAsync(e);
                return new List<Credentials>();
            }
        }

        #endregion

        #region Private

        Task OnCollectionChangedAsync(IEnumerable<Credentials> credentials, ListItemOperationEnum operation)
        {
            var changed = GetListOfChanges(credentials, operation);

            // The list itself is the sender; subscribers receive the usernames and operation in
            // the change entries.
            return NotificationService.PublishAsync(new NotificationCollectionChangedMessage(this, changed), "credentials");
        }

        private List<ListItemChange> GetListOfChanges(IEnumerable<Credentials> credentials, ListItemOperationEnum operation)
        {
            var changedList = new List<ListItemChange>();

            foreach (var credential in credentials)
            {
                // Each credential becomes one change entry identified by its username.
                changedList.Add(
                    new ListItemChange
                    {
                        ID = credential.Username,
                        Operation = operation,
                        Type = ListItemChangeTypeEnum.Credential
                    }
                );
            }

            return changedList;
        }

        #endregion

        #region Sync

        public async Task<bool> AddNewEntityAsync(Credentials entity)
        {
            // An existing username makes Add throw before the store insert and the notification.
            Add(entity.Username, entity);

            await _dataAccess.Credentials.InsertAsync(entity);
            await OnCollectionChangedAsync(new List<Credentials> { entity }, ListItemOperationEnum.Added);

            return true;
        }

        public async Task<bool> UpdateEntityAsync(Credentials entity)
        {
            // The cached instance is updated in place, so references already handed out by
            // GetCredentials see the new values.
            var credential = Values.FirstOrDefault(c => c.Username == entity.Username);
            if (credential == null)
                return false;

            // Copies every listed writable property except PasswordHash and InvalidCredentials;
            // Password is not in the skip list.
            foreach (var p in _propertyList)
            {
                // Never update the password or invalid credentials counter
                if (p.Name == "PasswordHash" || p.Name == "InvalidCredentials")
                    continue;
                var value = p.GetValue(entity);
                p.SetValue(credential, value);
            }

            await _dataAccess.Credentials.UpdateAsync(credential);
            // The notification uses the incoming entity, which has the same username as the cached
            // one.
            await OnCollectionChangedAsync(new List<Credentials> { entity }, ListItemOperationEnum.Updated);

            return true;
        }

        public async Task<bool> RemoveEntityAsync(Guid recordUID)
        {
            // Removal matches on RecordUID, not on username.
            var credential = Values.Where(c => c.RecordUID == recordUID).FirstOrDefault();

            if (credential == null)
                return false;

            Remove(credential.Username);

            await _dataAccess.Credentials.DeleteAsync(credential);
            await OnCollectionChangedAsync(new List<Credentials> { credential }, ListItemOperationEnum.Removed);

            return true;
        }

        public async Task RemoveAllEntitiesAsync()
        {
            // The snapshot is taken before Clear so the notification can still list every removed
            // username; an empty cache still publishes an empty change list.
            var currentCredentials = Values.ToList();

            Clear();
            await _dataAccess.Credentials.DeleteAsync();
            await OnCollectionChangedAsync(currentCredentials, ListItemOperationEnum.Removed);
        }

        public async Task<AddOrUpdateEntitiesResponse> AddListOfEntitiesAsync(List<Credentials> list)
        {
            var excludedItems = new List<Guid>();

            // Whole objects are stored as given, including PasswordHash, unlike the property copy
            // in the update methods; with repeated usernames, the later entry wins in the cache.
            foreach (var entity in list)
            {
                if (ContainsKey(entity.Username))
                    this[entity.Username] = entity;
                else
                    Add(entity.Username, entity);
            }

            await _dataAccess.Credentials.UpdateOrInsertAsync(list);
            // Every item is reported as Added, even those that replaced an existing entry.
            await OnCollectionChangedAsync(list, ListItemOperationEnum.Added);

            // excludedItems stays empty here; ToDictionary throws on a repeated RecordUID, after
            // the store has already been written.
            return new AddOrUpdateEntitiesResponse(list.ToDictionary(s => s.RecordUID, r => r.RowVersion), excludedItems);
        }

        public async Task<AddOrUpdateEntitiesResponse> UpdateListOfEntitiesAsync(List<Credentials> list)
        {
            var excludedItems = new List<Guid>();
            var credentialsToUpdate = new List<Credentials>();

            foreach (var entity in list)
            {
                // A username that is not cached is reported back by its RecordUID as excluded and
                // skipped.
                var credential = Values.FirstOrDefault(c => c.Username == entity.Username);
                if (credential == null)
                {
                    excludedItems.Add(entity.RecordUID);
                    continue;
                }

                foreach (var p in _propertyList)
                {
                    // Never update the password or invalid credentials counter
                    if (p.Name == "PasswordHash" || p.Name == "InvalidCredentials")
                        continue;
                    var value = p.GetValue(entity);
                    p.SetValue(credential, value);
                }
                credentialsToUpdate.Add(credential);
            }

            await _dataAccess.Credentials.UpdateAsync(credentialsToUpdate);
            await OnCollectionChangedAsync(credentialsToUpdate, ListItemOperationEnum.Updated);

            // The returned RowVersion values come from the cached instances after the property
            // copy.
            return new AddOrUpdateEntitiesResponse(credentialsToUpdate.ToDictionary(s => s.RecordUID, r => r.RowVersion), excludedItems);
        }

        public async Task<DeleteEntitiesResponse> RemoveListOfEntitiesAsync(List<Guid> list)
        {
            // Join keeps only cached credentials whose RecordUID is in the list. For example, with
            // list {A, B} where only A is cached, A is deleted and B is excluded.
            var credentialsToDelete = Values.Join(list, credential => credential.RecordUID, recordUid => recordUid, (credential, recordUid) => credential).ToList();
            // Except returns distinct ids, so a repeated unknown id is reported once.
            var excludedItems = list.Except(credentialsToDelete.Select(s => s.RecordUID)).ToList();
            credentialsToDelete.ForEach(cred => Remove(cred.Username));
            await _dataAccess.Credentials.DeleteAsync(credentialsToDelete);
            await OnCollectionChangedAsync(credentialsToDelete, ListItemOperationEnum.Removed);

            return new DeleteEntitiesResponse(credentialsToDelete.Select(s => s.RecordUID), excludedItems);
        }

        #endregion
    }
}
