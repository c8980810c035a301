/*
 * Reads service list definitions from the local store and filters them by the current user's
 * profile parameters. It also inspects a definition's filter text and reacts when the stored
 * definitions change. Change handling is skipped when no user is logged in. Otherwise the base
 * handling runs first, and then a delayed notification is published that carries this instance.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using JalvaNex.Plugins.Notification;
using PelviDor.Mobile.Business.Entities.Operation.ServiceLists;
using PelviDor.Mobile.Business.Entities.UserManagement;
using PelviDor.Mobile.Business.Logic.Common;
using PelviDor.Mobile.Business.Logic.Notifications;
using PelviDor.Mobile.Libraries.Interfaces.UserManagement;
using PelviDor.Mobile.Resources.Local;

namespace PelviDor.Mobile.Business.Logic.Operation.Services.Lists
{
    public class AllServiceListsDefinitions : SyncableEntityList<ServiceListDefinition>, IAllServiceListsDefinitions
    {
        protected override IResourceAccess<ServiceListDefinition> DataAccess { get; }

        public INotificationService NotificationService { get; }
        protected IProfileParametersList ProfileParametersList { get; }

        public ILoggedUser LoggedUser { get; }

        public AllServiceListsDefinitions(INotificationService notificationService, Store store, IProfileParametersList profileParametersList, ILoggedUser loggedUser)
            : base(store)
        {
            DataAccess = (store?.ServiceListDefinitions) ?? throw new ArgumentNullException(nameof(store.ServiceListDefinitions));
            NotificationService = notificationService ?? throw new ArgumentNullException(nameof(notificationService));

            ProfileParametersList = profileParametersList ?? throw new ArgumentNullException(nameof(profileParametersList));

            LoggedUser = loggedUser ?? throw new ArgumentNullException(nameof(loggedUser));
        }

        protected override IDictionary<Guid, Byte[]> GetRowversionDictionary(List<ServiceListDefinition> list) => list.ToDictionary(s => s.RecordUID, s => s.RowVersion);

        /// <summary>
        /// Returns the list of all the active profile definitions from the local db.
        /// </summary>
        public async Task<IEnumerable<ServiceListDefinition>> GetProfileDefinitionsAsync()
        {
            var definitions = await DataAccess.SelectAsync();

            var result = new List<ServiceListDefinition>();

            foreach (var def in definitions)
            {
                // Definitions are checked one at a time, with one awaited parameter lookup for
                // each.
                ProfileParameter parameter = await ProfileParametersList.GetParameterAsync(def.AllowListProfileParameter);

                // A definition is kept when its parameter exists and its value is anything except
                // "false", ignoring case. A missing parameter excludes the definition.
                if (parameter != null && !parameter.Value.Equals(Boolean.FalseString, StringComparison.OrdinalIgnoreCase))
                {
                    result.Add(def);
                }
            }

            return result;
        }

        /// <summary>
        /// Returns if the list uses the criteria to select the services not assigned to the current driver
        /// </summary>
        public bool ListContainsServicesNotAssignedToUser(ServiceListDefinition listDefinition)
        {
            if (string.IsNullOrWhiteSpace(listDefinition?.ListFilter))
            {
                return false;
            }

            // This is a plain substring search in the invariant culture, ignoring case. "Status =
            // 1 AND not isassignedtocurrentuser(_service)" matches. "NOT
            // IsAssignedToCurrentUser(_service)", with two spaces, does not.
            return (CultureInfo.InvariantCulture.CompareInfo.IndexOf(listDefinition.ListFilter, "NOT IsAssignedToCurrentUser(_service)", CompareOptions.IgnoreCase) >= 0);
        }

        protected override async Task OnListChangedAsync()
        {
            // With no user logged in, neither the base handling nor the notification runs.
            if (!LoggedUser.UserLoggedIn)
            {
                return;
            }
            await base.OnListChangedAsync();
            // Published only after the base handling has finished.
            await NotificationService.DelayedPublishAsync(new NotificationServiceListDefintionsChangedMessage(this), "DEFAULT", true);
        }
    }
}
