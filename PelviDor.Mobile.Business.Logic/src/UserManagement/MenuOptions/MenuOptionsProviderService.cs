/*
 * Builds and caches the drawer menu options that the current profile allows. At construction,
 * reflection creates one instance per attributed subclass of ProfileMenuOptionBase, grouped by
 * profile parameter name; on login, one services-list option per definition is added to the same
 * groups. GetMenuOptionsAsync loads the profile parameters, keeps the groups whose matching
 * parameters are true, sorts them by Order and stores the result in the cache. After a download
 * without errors, the same computation replaces the cache and resets the frequent menus only when
 * CompareToCurrentOptions reports a difference.
 */
using JalvaNex.Libraries.Core.Services.ApplicationContext.Model.Interfaces;
using JalvaNex.Libraries.Utilities.Extensions;
using JalvaNex.Plugins.Notification;
using JalvaNex.Plugins.Notification.Core;
using PelviDor.Mobile.Business.Entities.Operation.ServiceLists;
using PelviDor.Mobile.Business.Entities.UserManagement;
using PelviDor.Mobile.Business.Entities.UserManagement.Profile;
using PelviDor.Mobile.Business.Logic.Notifications;
using PelviDor.Mobile.Business.Logic.Operation;
using PelviDor.Mobile.Business.Logic.Operation.Services.Lists;
using PelviDor.Mobile.Business.Logic.UserManagement.MenuOptions.Items;
using PelviDor.Mobile.Libraries.Interfaces.Common;
using PelviDor.Mobile.Libraries.Interfaces.Configuration;
using PelviDor.Mobile.Libraries.Interfaces.Device;
using PelviDor.Mobile.Libraries.Interfaces.UserManagement;
using PelviDor.Mobile.Libraries.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

namespace PelviDor.Mobile.Business.Logic.UserManagement.MenuOptions
{
    public class MenuOptionsProviderService : IMenuOptionsProvider
    {
        /// <summary>
        /// Keys are profile parameter names compared ignoring case, so "ConfirmDeliveries" and
        /// "confirmdeliveries" land in one group; a group's list may hold several options for one
        /// parameter.
        /// </summary>
        private readonly Dictionary<string, List<IProfileMenuOption>> _menuOptionsGroupedByProfileParameter = new Dictionary<string, List<IProfileMenuOption>>(StringComparer.OrdinalIgnoreCase);

        protected INotificationService NotificationManager { get; }
        protected IAsyncLoadableFactory<IProfileParametersList> ProfileParametersFactory { get; }
        protected IAllServiceListsDefinitions AllServiceListsDefinitions { get; }

        /// <summary>
        /// Holds the last result stored by GetMenuOptionsAsync or by a changed download. It starts
        /// empty, and CompareToCurrentOptions treats an empty cache as unchanged.
        /// </summary>
        private List<IProfileMenuOption> _menuOptionsCache = new List<IProfileMenuOption>();

        private readonly SubscriptionToken _downloadCompletedToken;
        private readonly SubscriptionToken _userLoginToken;
        /// <summary>
        /// A one-slot semaphore that serializes writes to the cache; GetMenuOptionsAsync reads the
        /// field without waiting on it.
        /// </summary>
        private readonly SemaphoreSlim _menuOptionsCacheSemaphore = new SemaphoreSlim(1, 1);

        public MenuOptionsProviderService(INotificationService notificationManager,
                                          IAsyncLoadableFactory<IProfileParametersList> profileParametersFactory,
                                          IAllServiceListsDefinitions allServiceListsDefinitions)
        {
            NotificationManager = notificationManager;
            ProfileParametersFactory = profileParametersFactory ?? throw new ArgumentNullException(nameof(profileParametersFactory));
            AllServiceListsDefinitions = allServiceListsDefinitions ?? throw new ArgumentNullException(nameof(allServiceListsDefinitions));

            // The handlers run each time the matching message is published; the tokens are kept in
            // fields.
            _downloadCompletedToken = NotificationManager.Subscribe<NotificationDownloadCompletedMessage>(OnDownloadCompletedAsync);
            _userLoginToken = NotificationManager.Subscribe<NotificationUserLoggedInMessage>(OnUserLoginAsync);

            // Runs synchronously, so every attribute-based group exists before any public method
            // is called; any failure there makes the constructor throw.
            LoadProfileMenuOptionsFromAttributes();
        }

        #region Methods - Private
        private void LoadProfileMenuOptionsFromAttributes()
        {
            // Updated before each step so the logged message names the step that failed.
            string errorContext = "get profile options assembly";
            try
            {
                var assembly = GetType().Assembly;
                var baseMenuOptionType = typeof(ProfileMenuOptionBase).GetTypeInfo();
                // The filter also matches ProfileServicesListMenuOption, which has no attribute
                // and is skipped by the null check below.
                foreach (var menuOptionType in assembly.DefinedTypes.Where(type => baseMenuOptionType.IsAssignableFrom(type)))
                {
                    errorContext = $"add new menu option type ({menuOptionType.Name})";
                    var attr = menuOptionType.GetCustomAttribute<ProfileParameterMenuOptionAttribute>();
                    if (attr != null)
                    {
                        // The enum member name becomes the key; for example,
                        // ProfileParameterEnum.AssignDeliveries gives "AssignDeliveries".
                        string parameter = attr.ProfileParameter.ToString();
                        // Invokes the first declared constructor with one string argument. A
                        // subclass whose first constructor takes anything else makes reflection
                        // throw, and that exception is logged and rethrown.
                        var instance = menuOptionType.DeclaredConstructors.First().Invoke(new object[] { parameter }) as IProfileMenuOption;
                        AddToMenuOptionsDictionary(instance);
                    }
                }
            }
            catch (Exception ex)
            {
                // The log call is not awaited on this synchronous path; the exception is rethrown
                // right after.
                LoggingManager.Instance.ErrorAsync(ex, $"{nameof(MenuOptionsProviderService)}.{nameof(LoadProfileMenuOptionsFromAttributes)} ({errorContext})");
                throw;
            }
        }

        /// <summary>
        /// With clearBeforeAdding, the group ends up holding only this option. That removes any
        /// earlier option under the same key, including an attribute-based one or a services-list
        /// option from an earlier definition with the same parameter.
        /// </summary>
        private void AddToMenuOptionsDictionary(IProfileMenuOption menuOption, bool clearBeforeAdding = false)
        {
            if (!_menuOptionsGroupedByProfileParameter.ContainsKey(menuOption.Parameter))
            {
                _menuOptionsGroupedByProfileParameter.Add(menuOption.Parameter, new List<IProfileMenuOption>());
            }
            if (clearBeforeAdding)
            {
                _menuOptionsGroupedByProfileParameter[menuOption.Parameter].Clear();
            }
            _menuOptionsGroupedByProfileParameter[menuOption.Parameter].Add(menuOption);
        }
        #endregion

        #region Methods - Public
        /// <summary>
        /// Filters all registered options, active or not, against the configured IDs. List.Contains
        /// compares case-sensitively, unlike the dictionary, and the result follows dictionary
        /// enumeration rather than Order.
        /// </summary>
        public async Task<IEnumerable<IProfileMenuOption>> GetFrequentMenuOptionsAsync(IGeneralConfiguration generalConfiguration)
        {
            List<string> menuIds = await generalConfiguration.GetCurrentFrequentMenusAsync();
            var frequentMenuOptions = new List<IProfileMenuOption>();
            foreach (IProfileMenuOption profileMenuOption in _menuOptionsGroupedByProfileParameter.SelectMany(p => p.Value))
            {
                if (menuIds.Contains(profileMenuOption.Parameter.ToString()))
                {
                    frequentMenuOptions.Add(profileMenuOption);
                }
            }
            return frequentMenuOptions;
        }

        public async Task<IEnumerable<IProfileMenuOption>> GetMenuOptionsAsync()
        {
            // Recomputes the active set on every call, so the result reflects the current profile
            // parameters.
            IEnumerable<IProfileMenuOption> updatedMenuOptions = await GetUpdatedMenuOptionsAsync();
            // Sets the cache of menu options
            await SetMenuOptionsCacheAsync(updatedMenuOptions);
            // Returns the field itself, so a download handler running at the same time may already
            // have swapped in a different list.
            return _menuOptionsCache;
        }

        public string GetMenuOptionDescription(ProfileParameterEnum profileParameter)
        {
            // Searches linearly across all groups ignoring case and takes the first match; it
            // returns an empty string when no option has that parameter.
            var profileMenuOption = _menuOptionsGroupedByProfileParameter.SelectMany(g => g.Value)
                                                                         .FirstOrDefault(a => a.Parameter.Equals(profileParameter.ToString(), StringComparison.OrdinalIgnoreCase));
            return profileMenuOption == null ? string.Empty : profileMenuOption.Text;
        }
        #endregion

        #region Methods - Private
        /// <summary>
        /// It updates the menu options based upon their profile parameters.
        /// </summary>
        private async Task<IEnumerable<IProfileMenuOption>> GetUpdatedMenuOptionsAsync()
        {
            // Loads the factory instance, then its parameters, and keeps only those whose name has
            // a group. ToList materializes them once, so the per-group filter below does not
            // reload them.
            IEnumerable<ProfileParameter> profileParameters = (await (await ProfileParametersFactory.LoadAndGetInstanceAsync()).GetParametersAsync()).Where(p => _menuOptionsGroupedByProfileParameter.ContainsKey(p.Parameter)).ToList();

            var activeMenuOptions = new List<IProfileMenuOption>();
            foreach (KeyValuePair<string, List<IProfileMenuOption>> menuOptionsGroup in _menuOptionsGroupedByProfileParameter)
            {
                // Matching against the group key uses the parameter's own IsParamEqual.
                IEnumerable<ProfileParameter> profileParamList = profileParameters.Where(p => p.IsParamEqual(menuOptionsGroup.Key));
                if (profileParamList.Count() > 0)
                {
                    bool activeMenus = false;
                    // ORs the converted values: a group is active if any matching parameter is
                    // true. For example, values false and true give false | true = true. A value
                    // Convert.ToBoolean cannot handle throws to the caller.
                    activeMenus = profileParamList.Aggregate(activeMenus, (accumulatedValue, p) => accumulatedValue = accumulatedValue | Convert.ToBoolean(p.Value));

                    if (activeMenus)
                    {
                        activeMenuOptions.AddRange(menuOptionsGroup.Value);
                    }
                }
            }

            // OrderBy is stable, so options with equal Order, such as the two delivery entries at
            // 12, keep the order in which their groups were visited.
            return activeMenuOptions.OrderBy(m => m.Order).ToList();
        }

        /// <summary>
        /// Sets the cache with a new collection of menu options.
        /// </summary>
        private async Task SetMenuOptionsCacheAsync(IEnumerable<IProfileMenuOption> updatedMenuOptions)
        {
            try
            {
                await _menuOptionsCacheSemaphore.WaitAsync();
                // ToList copies the sequence, so the cache does not change if the caller's
                // collection changes later.
                _menuOptionsCache = updatedMenuOptions.ToList();
            }
            finally
            {
                _menuOptionsCacheSemaphore.Release();
            }
        }
        #endregion

        #region Event handlers
        private async Task OnUserLoginAsync(NotificationUserLoggedInMessage arg)
        {
            // Does not refresh the cache; the new options appear on the next GetMenuOptionsAsync
            // call or on a changed download.
            var serviceListsDefinitions = await AllServiceListsDefinitions.GetProfileDefinitionsAsync();
            foreach (ServiceListDefinition serviceListDefinition in serviceListsDefinitions)
            {
                var servicesListMenuOption = new ProfileServicesListMenuOption(serviceListDefinition);
                // Clearing first means a second login replaces, rather than duplicates, each
                // definition's option.
                AddToMenuOptionsDictionary(servicesListMenuOption, true);
            }
        }

        private async Task OnDownloadCompletedAsync(NotificationDownloadCompletedMessage msg)
        {
            string errorContext = "update context options";
            try
            {
                // A download with errors leaves both the cache and the frequent menus untouched.
                if (msg.HasErrors)
                    return;

                errorContext = "get updated menu options";
                var updatedMenuOptions = await GetUpdatedMenuOptionsAsync();

                errorContext = "check for menu options updates";
                // Only when the menu options have changed
                if (!CompareToCurrentOptions(updatedMenuOptions))
                {
                    // Sets the new menu options to the cache
                    await SetMenuOptionsCacheAsync(updatedMenuOptions);
                    // Resets the frequent menu value
                    await msg.GeneralConfiguration.ResetFrequentMenuValueAsync();
                }
            }
            catch (Exception ex)
            {
                // Logs with the current step, then rethrows to the notification service.
                await LoggingManager.Instance.ErrorAsync(ex, $"{nameof(MenuOptionsProviderService)}.{nameof(OnDownloadCompletedAsync)} ({errorContext})");
                throw;
            }
        }

        /// <summary>
        /// Compares the collection of menu options with those that are currently in cache.
        /// </summary>
        private bool CompareToCurrentOptions(IEnumerable<IProfileMenuOption> menuOptionsToCompare)
        {
            // Treats an empty side as unchanged. For example, before the first GetMenuOptionsAsync
            // call the cache is empty, so a download neither fills the cache nor resets the
            // frequent menus.
            if (menuOptionsToCompare.SafeCount() == 0 || _menuOptionsCache.IsNullOrEmpty())
            {
                return true;
            }

            // Compares position by position on Parameter only. For example, cache [A, B] against
            // [A, B, C] returns false, while the same parameters with different texts count as
            // equal.
            return _menuOptionsCache.SequenceEqual(menuOptionsToCompare.OrderBy(m => m.Order), new ProfileMenuOptionEqualityComparer());
        }
        #endregion

        /// <summary>
        /// Equality uses ordinal, case-sensitive string comparison of Parameter, unlike the
        /// case-insensitive dictionary; the hash code follows the same field, so the two stay
        /// consistent.
        /// </summary>
        private class ProfileMenuOptionEqualityComparer : IEqualityComparer<IProfileMenuOption>
        {
            public bool Equals(IProfileMenuOption x, IProfileMenuOption y)
            {
                return x.Parameter == y.Parameter;
            }
            public int GetHashCode(IProfileMenuOption obj)
            {
                return obj.Parameter.GetHashCode();
            }
        }
    }
}
