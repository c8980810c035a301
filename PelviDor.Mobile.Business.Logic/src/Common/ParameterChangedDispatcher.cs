/*
 * Routes changed parameters either to built-in handlers or to notification channels. Actions
 * registered in the constructor apply the GPS position expiry period, the mobile payment service
 * URL and the logging types, each reading its fresh value through the supplied IParametersManager.
 * Every other added or updated item is grouped by ID and published on a channel named after that
 * ID. Removals reach neither path.
 */
using PelviDor.Mobile.Business.Entities.Common;
using PelviDor.Mobile.Libraries.Interfaces.Common;
using PelviDor.Mobile.Libraries.Interfaces.Common.CollectionChanges;
using PelviDor.Mobile.Libraries.Interfaces.Resources.Remote;
using PelviDor.Plugins.GpsStatus.Core;
using JalvaNex.Libraries.Utilities.Extensions;
using JalvaNex.Plugins.Notification;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace PelviDor.Mobile.Business.Logic.Common
{
    public class ParameterChangedDispatcher : IParameterChangedDispatcher
    {
        protected IGpsManager GpsManager { get; }
        protected IMobilePaymentRemoteStore MobilePaymentRemoteStore { get; }
        protected INotificationService NotificationService { get; }

        /// <summary>
        /// Filled once by LoadParameterChanges during construction, and the list order is the order
        /// in which actions run during a dispatch.
        /// </summary>
        private List<ParametersChangedAction> _parametersActions = new List<ParametersChangedAction>();

        public ParameterChangedDispatcher(IGpsManager gpsManager, IMobilePaymentRemoteStore mobilePaymentRemoteStore, 
                                          INotificationService notificationService)
        {
            GpsManager = gpsManager ?? throw new ArgumentNullException(nameof(gpsManager));
            MobilePaymentRemoteStore = mobilePaymentRemoteStore ?? throw new ArgumentNullException(nameof(mobilePaymentRemoteStore));
            NotificationService = notificationService ?? throw new ArgumentNullException(nameof(notificationService));

            LoadParameterChanges();
        }

        private void LoadParameterChanges()
        {
            _parametersActions.Add(new ParametersChangedAction(onParameterChanged: async (parametersManager, itemChanges) =>
                {
                    // The value is read as a string and converted: a null string gives 0 and
                    // non-numeric text throws FormatException.
                    GpsManager.PositionObsoletePeriod = Convert.ToInt32(
                                await parametersManager.GetTypedValueAsync<string>(ParametersEnum.GPS_PERIODES_EXP));
                },
                parameters: ParametersEnum.GPS_PERIODES_EXP));

            _parametersActions.Add(new ParametersChangedAction(onParameterChanged: async (parametersManager, itemChanges) =>
                {
                    MobilePaymentRemoteStore.ServiceUrl = await parametersManager.GetTypedValueAsync<string>(ParametersEnum.MOBILIZE_URL);
                },
                parameters: ParametersEnum.MOBILIZE_URL));

            _parametersActions.Add(new ParametersChangedAction(onParameterChanged: async (parametersManager, itemChanges) =>
                                                                                       Libraries.Logging.LoggingManager.Instance.SetLogTypes(
                    await parametersManager.GetTypedValueAsync<string>(ParametersEnum.LOGGER_MODEL)), parameters: ParametersEnum.LOGGER_MODEL));
        }

        public async Task DispatchChangesAsync(IParametersManager parametersManager, IEnumerable<ListItemChange> itemChanges)
        {
            // Flattens the trigger parameters of all registered actions into one sequence.
            var parametersWithCustomActions = _parametersActions.SelectMany(p => p.Parameters);
            // A change qualifies only if its ID parses as a ParametersEnum name, belongs to some
            // action and is not a removal. Enum.TryParse is case-sensitive here and also accepts
            // numeric strings. The query is deferred, so it is re-evaluated on each enumeration
            // below.
            var changesWithCustomActions = itemChanges.Where(c => Enum.TryParse(c.ID, out ParametersEnum outParameter) && parametersWithCustomActions.Contains(c.ID.Parse2Enum<ParametersEnum>())
                                                                                  && c.Operation != ListItemOperationEnum.REMOVE);

            if (changesWithCustomActions.Any())
            {
                foreach (var action in _parametersActions)
                {
                    // Each action runs at most once per dispatch even when several of its
                    // parameters changed, and it receives the full itemChanges rather than only
                    // the matching ones.
                    if (changesWithCustomActions.Any(c => action.Parameters.Contains(c.ID.Parse2Enum<ParametersEnum>())))
                        await action.OnParameterChanged(parametersManager, itemChanges);
                }
            }

            // Changes left after removing those with actions are grouped by ID, so several changes
            // to one item go out as a single message. For example, two updates with ID "X" and one
            // with ID "Y" produce two messages, on channels "X" and "Y".
            var customNotificationChanges = itemChanges.Except(changesWithCustomActions).Where(c => c.Operation != ListItemOperationEnum.REMOVE)
                                                        .GroupBy(c => c.ID);
            foreach (var changes in customNotificationChanges)
            {
                string channelName = changes.Key;
                await NotificationService.PublishAsync(new NotificationCollectionChangedMessage(this, changes), channelName);
            }
        }

        /// <summary>
        /// Pairs a handler with the parameters whose change triggers it.
        /// </summary>
        private class ParametersChangedAction
        {
            public IEnumerable<ParametersEnum> Parameters { get; }
            public Func<IParametersManager, IEnumerable<ListItemChange>, Task> OnParameterChanged { get; }

            /// <summary>
            /// Because parameters is a params array, a call without parameters creates an action
            /// that can never fire.
            /// </summary>
            public ParametersChangedAction(Func<IParametersManager, IEnumerable<ListItemChange>, Task> onParameterChanged, params ParametersEnum[] parameters)
            {
                Parameters = parameters ?? throw new ArgumentNullException(nameof(parameters));
                OnParameterChanged = onParameterChanged ?? throw new ArgumentNullException(nameof(onParameterChanged));
            }
        }
    }
}
