/*
 * Drives a map screen that walks through a set of services chosen by id. Prepare reads the ids and
 * two navigation-origin flags, and the ids survive state save and restore as JSON. Initialize then
 * loads the Google parameters, the matching services and their map data behind a busy indicator. A
 * scanned barcode selects the marker whose number matches the encoded service number. Going back
 * publishes any collected GPS locations before choosing where to return.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using JalvaNex.Libraries.Utilities.Extensions;
using JalvaNex.Plugins.Barcode.Common;
using JalvaNex.Plugins.Notification;
using JalvaNex.Plugins.Notification.Messages;
using JalvaNex.Plugins.Notification.Messages.OneWay;
using PelviDor.Mobile.Application.Core.Extensions;
using PelviDor.Mobile.Application.Core.Models.Maps;
using PelviDor.Mobile.Application.Core.Models.ViewModelParameters;
using PelviDor.Mobile.Application.Core.Services;
using PelviDor.Mobile.Application.Core.ViewModels.Maps;
using PelviDor.Mobile.Business.Entities.Common;
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Business.Logic.Common;
using PelviDor.Mobile.Business.Logic.Messaging;
using PelviDor.Mobile.Business.Logic.Operation;
using PelviDor.Mobile.Business.Logic.Notifications;
using PelviDor.Mobile.Libraries.Utilities;
using PelviDor.Mobile.Application.ViewModels.Base;
using PelviDor.Mobile.Presentation.Logic.Services;
using MvvmCross.Commands;
using MvvmCross.ViewModels;

namespace PelviDor.Mobile.Application.ViewModels.Maps
{
    public class SolveDirectionsViewModel : SolveDirectionsBaseViewModel, IExecutionViewModel, IMvxViewModel<SolveDirectionsParameters>
    {
        public SolveDirectionsViewModel(IServicesFacade servicesFacade, IColorManager colorManager, INotificationService notificationService) : base(servicesFacade, colorManager, notificationService)
        {
        }
        
        public void Prepare(SolveDirectionsParameters parameter)
        {
            // Provisional title. The `{1}` part always prints 1, and MapPoints may still be unset
            // here, so InitializeAsync rewrites the title once the services are loaded.
            PageTitle = $"{TextSource.GetText("Label_Item_SolveDirections")} {1}/{MapPoints?.SafeCount()}";

            // ServicesIds arrives as a JSON array string and is turned back into a sequence of
            // ids.
            ServicesIds = JsonConverter.DeserializeObject<IEnumerable<string>>(parameter.ServicesIds);
            NavigateFromPlanRoute = parameter.NavigateFromPlanRoute;
            NavigateFromSignature = parameter.NavigateFromSignature;

        }

        protected override void SaveStateToBundle(IMvxBundle bundle)
        {
            bundle.Data.Add(nameof(ServicesIds), JsonConverter.SerializeObject(ServicesIds));
            base.SaveStateToBundle(bundle);
        }

        protected override void ReloadFromBundle(IMvxBundle state)
        {
            base.ReloadFromBundle(state);

            // Base state is restored first, and a missing key falls back to an empty string before
            // deserializing.
            ServicesIds = JsonConverter.DeserializeObject<IEnumerable<string>>(state.GetValue(nameof(ServicesIds), ""));
        }

        public override async Task Initialize()
        {
            await base.Initialize();

            await DoWorkAsync(InitializeAsync, TextSource.GetText("Message_Busy_Loading"), false);
        }

        private async Task InitializeAsync()
        {
            GoogleApiKey = await ParametersManagerFactory.GetParamAsync<string>(ParametersEnum.GoogleApiKey);
            CountryCode = await ParametersManagerFactory.GetParamAsync<string>(ParametersEnum.GoogleApiCountryCode);

            var allServiceEntitys = await AllServices.Instance;
            Services = allServiceEntitys.GetServices(ServicesIds.ToList());

            // The list is reset before LoadServicesAsync runs, and OnBack publishes its contents
            // only when it is not empty.
            ServiceGpsLocationList = new List<ServiceGpsLocation>();
            await LoadServicesAsync("");

            // Services that share a customer address count once. For example, five services at
            // three addresses give a title ending in 1/3.
            var servLocCount = Services.GroupBy(a => a.GetCustomerAddress()).SafeCount();
            PageTitle = $"{TextSource.GetText("Label_Item_SolveDirections")} {1}/{servLocCount}";
        }

        protected override async Task ProcessBarcodeReaderResultAsync(string barcodeText, SymbologyEnum symbology)
        {
            if (string.IsNullOrEmpty(barcodeText))
                return;

            // Codes that fail validation are reported with the not-found message and stop here,
            // before any marker lookup.
            var valid = ServiceBarcodeLogic.Instance.Validate(barcodeText);
            if (!valid)
            {
                await NotificationManager.DelayedPublishAsync(new NotificationGenericMessage(this, string.Format(TextSource.GetText("Message_Error_MapsServiceNotFound"), barcodeText)));
                return;
            }

            // The scanned text is reduced to a service number and compared with each marker's
            // Number. The first match becomes the selected marker; otherwise the same not-found
            // message is shown.
            if (MapPoints.Exists(a => a.Number == ServiceBarcodeLogic.Instance.GetServiceNumber(barcodeText)))
            {
                SelectedMapPoint = MapPoints.FirstOrDefault(a => a.Number == ServiceBarcodeLogic.Instance.GetServiceNumber(barcodeText));
            }
            else
            {
                await NotificationManager.DelayedPublishAsync(new NotificationGenericMessage(this, string.Format(TextSource.GetText("Message_Error_MapsServiceNotFound"), barcodeText)));
            }
        }

        protected override void OnBack()
        {
            if (ServiceGpsLocationList.Count() > 0)
            {
                // Published on the DEFAULT channel and not awaited, so the navigation below goes
                // ahead right away.
                NotificationService.PublishAsync(new NotificationRefreshServiceGpsLocationMessage(this, ServiceGpsLocationList), "DEFAULT");
            }

            // The signature origin takes precedence over the plan-route flag and always returns to
            // the previous screen.
            if (NavigateFromSignature)
            {
                base.OnBack();
                return;
            }

            // Otherwise, a plan-route origin goes back one screen, and any other origin goes to
            // the main screen.
            if (!NavigateFromPlanRoute)
                OnGoToMain();
            else
                base.OnBack();
        }
    }
}
