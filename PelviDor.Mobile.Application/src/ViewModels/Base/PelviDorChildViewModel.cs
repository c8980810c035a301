/*
 * Serves as the shared base for child view models of a PelviDor parent view model, adding
 * contextual menu options, language switching, error notifications and a checklist incident flow.
 * The constructor builds three options whose labels are read from the text source at that moment,
 * and all three route their selection to the same ProcessOptionCommand handler. The incident flow
 * reads the current execution singleton, loads the state list from the IoC container and navigates
 * to the anomaly screen. An item without an incident ends in an error notification instead.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;
using GeoJSON.Net;
using PelviDor.Mobile.Application.Core;
using PelviDor.Mobile.Application.Core.Models.Anomalies;
using PelviDor.Mobile.Application.Core.Models.ViewModelParameters;
using PelviDor.Mobile.Application.Core.ViewModels.Anomalies;
using PelviDor.Mobile.Application.ViewModels.Assistants;
using PelviDor.Mobile.Business.Entities.Common;
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Business.Entities.Sync.Anomalies;
using PelviDor.Mobile.Business.Logic.Operation;
using PelviDor.Mobile.Busines.Entities.Operation;
using PelviDor.Mobile.Libraries.Interfaces.Anomalies;
using PelviDor.Mobile.Presentation.Logic.Common;
using JalvaNex.Libraries.Core.Extensions;
using JalvaNex.Libraries.Core.Services.ApplicationContext.Model;
using JalvaNex.Libraries.Utilities.Extensions;
using MvvmCross;
using MvvmCross.Logging;
using MvvmCross.ViewModels;

namespace PelviDor.Mobile.Application.ViewModels.Base
{
    public abstract class PelviDorChildViewModel<TParentViewModel>
        : JalvaNex.Libraries.Core.ViewModels.ContextualMenu.ContextualMenuChildViewModel<TParentViewModel>
        where TParentViewModel : PelviDorViewModel
    {
        /// <summary>
        /// Built once per instance in the constructor, so derived constructors can already use
        /// them; OPTION_ADVANCE is the only checkable one.
        /// </summary>
        protected readonly OptionExtended OPTION_ADDPHOTOS;
        protected readonly OptionExtended OPTION_ADVANCE;
        protected readonly OptionExtended OPTION_USUALEXPRESSIONS;

        public PelviDorChildViewModel(TParentViewModel parent) : base(parent)
        {

            OPTION_ADDPHOTOS = new OptionExtended(
                Constants.OPTIONBASE_ADDPHOTOS,
                TextSource.GetText(Constants.OPTIONBASE_ADDPHOTOS.ResourceKey),
                ProcessOptionCommand);

            OPTION_ADVANCE = new OptionExtended(
                Constants.OPTIONBASE_ADVANCE,
                TextSource.GetText(Constants.OPTIONBASE_ADVANCE.ResourceKey),
                ProcessOptionCommand, checkable: true);

            OPTION_USUALEXPRESSIONS = new OptionExtended(
                Constants.OPTIONBASE_USUALEXPRESSIONS,
                TextSource.GetText(Constants.OPTIONBASE_USUALEXPRESSIONS.ResourceKey),
                ProcessOptionCommand);

        }

        /// <summary>
        /// Reloads the JSON text resources for the new language through the text provider builder.
        /// Any exception is logged at trace level and reported as false instead of propagating.
        /// </summary>
        protected override bool ChangeTextSourceLanguage(String newLanguage)
        {
            try
            {
                MvvmCross.Mvx.IoCProvider.Resolve<MvvmCross.Plugin.JsonLocalization.IMvxTextProviderBuilder>().LoadResources(newLanguage);
                return true;
            }
            catch (Exception ex)
            {
                PelviDorCoreLog.Instance.Log(MvxLogLevel.Trace, () => "ChangeTextSourceLanguage could not update text provider."
                                                               + "Message: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Sends this view model as the sender of an error-severity generic message, with a
        /// persistent mode and the DEFAULT context unless the caller overrides them.
        /// </summary>
        protected Task PublishErrorNotificationAsync(string message,
           JalvaNex.Plugins.Notification.Messages.NotificationModeEnum mode = JalvaNex.Plugins.Notification.Messages.NotificationModeEnum.Persistent,
           string context = "DEFAULT")
        {
            return NotificationManager.PublishAsync(
                new JalvaNex.Plugins.Notification.Messages.OneWay.NotificationGenericMessage(this, message, mode, JalvaNex.Plugins.Notification.Messages.NotificationSeverityEnum.Error), context);
        }

        protected void OnAddIncidentForCheckListItem(CheckListItemModel item)
        {
            // A null item, or one without an incident, skips navigation and shows an error
            // instead.
            if (item!=null && item.HasIncident)
            {
                // The work runs while the busy loading message is shown.
                DoWorkAsync(async () =>
                {
                    // Collects the service number of every service in the current execution; they
                    // are later joined with '|', so 101 and 102 become '101|102'.
                    var servicesNumbers = CurrentExecution.Instance.Execution.ServicesExecution.Values.Select(s=>s.ServiceNumber).ToList();
                    var states = await Mvx.IoCProvider.Resolve<IStatesList>().GetStatesAsync();
                    var anomalies = new List<Anomaly>();
                    var ano = new Anomaly();
                    // The anomaly is prefilled with the name and state whose G3Code matches the
                    // item. With no match, an empty anomaly is still passed to the anomaly screen.
                    if (states.Any(s => s.G3Code == item.G3Code))
                    {
                        var state = states.First(s => s.G3Code == item.G3Code);
                        if (state != null)
                        {
                            ano.Description = state.Name;
                            ano.State = state;
                            anomalies.Add(ano);
                        }
                    }

                    // The anomaly screen is told the checklist is the origin and receives the
                    // parent service number, the total volume count and the delivery flag of the
                    // current execution.
                    await NavigateAsync<AnomalyViewModel,AnomalyParameters>(
                        new AnomalyParameters()
                        {
                            ServicesNumbers = string.Join("|", servicesNumbers),
                            ServiceNumber = CurrentExecution.Instance.Execution.ParentServiceNumber,
                            CountVolumes = CurrentExecution.Instance.GetTotalVolumesCount(),
                            Anomaly = ano,
                            IsDelivery = CurrentExecution.Instance.Execution.IsDeliveryType(),
                            AnomalyNavigationOrigin = AnomalyOrigin.CheckList
                        });


                }, TextSource.GetText("Message_Busy_Loading"),false);
            }
            else
            {
                PublishErrorNotificationAsync(TextSource.GetText("Message_Error_PreCheckList_NoIncident"));
            }

        }

        /// <summary>
        /// Refreshes the contextual options for the constant edition menu type.
        /// </summary>
        internal Task UpdateAvailableContextCommandsAsync()
        {
            return UpdateAvailableContextualOptionsAsync(ContextualMenuTypeEnum.ConstantEditionMode);
        }
    }
}
