using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using PelviDor.Mobile.Application.Core.Extensions;
using PelviDor.Mobile.Application.Core.Models.ViewModelParameters;
using PelviDor.Mobile.Application.Core.Services;
using PelviDor.Mobile.Application.Core.ViewModels.Maps;
using PelviDor.Mobile.Application.ViewModels.Base;
using PelviDor.Mobile.Libraries.Utilities;
using PelviDor.Mobile.Business.Entities.Common;
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Business.Logic.Common;
using PelviDor.Mobile.Business.Logic.Notifications;
using PelviDor.Mobile.Business.Logic.Operation;
using PelviDor.Mobile.Business.Logic.Messaging;
using PelviDor.Mobile.Presentation.Logic.Services;
using JalvaNex.Libraries.Utilities.Extensions;
using JalvaNex.Plugins.Barcode.Common;
using JalvaNex.Plugins.Notification;
using JalvaNex.Plugins.Notification.Messages;
using JalvaNex.Plugins.Notification.Messages.OneWay;
using MvvmCross.Base;
using MvvmCross.ViewModels;

namespace PelviDor.Mobile.Application.ViewModels.Maps
{
    /// <summary>
    /// Screen for correcting the addresses of the chosen shipments; the service ids come in as a
    /// JSON string and are stored again in the bundle so they survive state reloads.
    /// </summary>
    public class CorrectDirectionsViewModel :
        SolveDirectionsBaseViewModel,
        IExecutionViewModel,
        IMvxViewModel<CorrectDirectionsParameters>
    {
        // Inicialitza una nova instància de la classe CorrectDirectionsViewModel
        public CorrectDirectionsViewModel(IServicesFacade servicesFacade, IColorManager colorManager, INotificationService notificationService)
            : base(servicesFacade, colorManager, notificationService)
        {
            // Estableix el context de correcció de direccions com a true
            CorrectDirectionsContext = true;
        }

        // Prepara la vista model amb els paràmetres indicats
        public void Prepare(CorrectDirectionsParameters parameter)
        {
            // Estableix el títol de la pàgina que mostra el nombre de punts a corregir
            PageTitle = $"{TextSource.GetText("Label_item_CorrectAddresses")} {1}/{MapPoints?.SafeCount()}";
            // Deserialitza els identificadors dels serveis
            ServicesIds = JsonConverter.DeserializeObject<IEnumerable<string>>(parameter.ServicesIds);
            // Estableix el valor de navegació des del planificador de rutes
            NavigateFromPlanRoute = parameter.NavigateFromPlanRoute;
            // Estableix el valor de navegació des de la signatura
            NavigateFromSignature = parameter.NavigateFromSignature;
            // Assegura que el context de correcció de direccions sigui true
            CorrectDirectionsContext = true;
        }

        // Desa l'estat de la vista model al bundle
        protected override void SaveStateToBundle(IMvxBundle bundle)
        {
            // Afegeix els identificadors dels serveis serialitzats al bundle
            bundle.Data.Add("ServicesIds", JsonConverter.SerializeObject(ServicesIds));
            // Desa l'estat base a través del mètode base
            base.SaveStateToBundle(bundle);
        }

        // Recàrrega l'estat de la vista model des del bundle
        protected override void ReloadFromBundle(IMvxBundle state)
        {
            // Recarrega l'estat base des del bundle
            base.ReloadFromBundle(state);
            // Deserialitza els identificadors dels serveis des del bundle
            ServicesIds = JsonConverter.DeserializeObject<IEnumerable<string>>(
                state.GetValue("ServicesIds", "")
            );
        }

        // Inicialitza la vista model carregant dades necessàries
        public override async Task Initialize()
        {
            // Exceptions from the base initialization or the loading work are caught and dropped,
            // so a failed load leaves the screen open with whatever state was set before the
            // failure.
            try
            {
                // Inicialitza la vista base
                await base.Initialize();
                // Executa tasca asíncrona per carregar paràmetres i serveis amb missatge "Busy_Loading"
                await DoWorkAsync(
                    () => InitializeAsync()
                    , TextSource.GetText("Message_Busy_Loading")
                    , false
                );
            }
            catch (Exception)
            { }
        }

        // Càrrega asíncrona de dades per la inicialització
        private async Task InitializeAsync()
        {
            // Obté la clau de Google i codi de país des dels paràmetres
            GoogleApiKey = await ParametersManagerFactory.GetParamAsync<string>(ParametersEnum.GoogleApiKey);
            // Both parameters are read before the services load, so they are already set when the
            // services and map points are built.
            CountryCode = await ParametersManagerFactory.GetParamAsync<string>(ParametersEnum.GoogleCountryCode);

            // Obté el singleton de tots els serveis
            AllServices allServices = await AllServices.Instance;
            // Carrega els serveis als quals pertanyen els identificadors
            Services = allServices.GetServices(ServicesIds.ToList());

            // Inicialitza la llista de localitzacions GPS de serveis
            ServiceGpsLocationList = new List<ServiceGpsLocation>();

            // Carrega els serveis
            await LoadServicesAsync("");

            // Estableix el títol de la pàgina mostrant el primer punt i el total de punts
            int count = Services.GroupBy(a => a.GetCustomerAddress()).SafeCount();
            // The count groups services by customer address, so several shipments at one address
            // count as one point; the title always starts at 1 because nothing is selected yet.
            // For example, five shipments spread over three addresses give "1/3".
            PageTitle = $"{TextSource.GetText("Label_item_CorrectAddresses")}" + $" {1}/{count}";

            // Actualitza els comandaments de context disponibles
            await UpdateAvailableContextCommandsAsync();
        }

        // Processa el resultat del lector de codi de barres i selecciona el servei corresponent en el mapa
        protected override async Task ProcessBarcodeReaderResultAsync(string barcodeText, SymbologyEnum symbology)
        {
            // Processa només si el text no és nul o buit
            if (!String.IsNullOrEmpty(barcodeText))
            {
                // Si el codi de barres no és correcte, es publica una notificació d'error
                if (!ServiceBarcodeLogic.Instance.Validate(barcodeText))
                {
                    // Invalid codes and valid codes with no matching point use the same message,
                    // so the driver sees one "not found" text with the scanned code filled in.
                    await NotificationManager.DelayedPublishAsync(
                        new NotificationGenericMessage(
                            this,
                            string.Format(TextSource.GetText("Message_Error_MapsServiceNotFound"), barcodeText)
                        )
                        , channel: "DEFAULT"
                        , userInteraction: true
                    );
                    // An invalid barcode stops here, so the map lookup below only ever runs on
                    // codes that pass validation.
                    return;
                }

                // Si el punt del mapa existeix, s'assigna com a element seleccionat
                if (MapPoints.Exists(a => a.Number == ServiceBarcodeLogic.Instance.GetServiceNumber(barcodeText)))
                {
                    // The service number is derived from the barcode again here rather than reused
                    // from the Exists check; both calls must map the barcode to the same number or
                    // this point could differ from the one that was tested.
                    SelectedMapPoint = MapPoints.FirstOrDefault(a => a.Number == ServiceBarcodeLogic.Instance.GetServiceNumber(barcodeText));
                }
                else
                {
                    // Si el punt no existeix, s'envia notificació d'error
                    await NotificationManager.DelayedPublishAsync(
                        new NotificationGenericMessage(
                            this,
                            string.Format(TextSource.GetText("Message_Error_MapsServiceNotFound"), barcodeText)
                        )
                        , channel: "DEFAULT"
                        , userInteraction: true
                    );
                }
            }
        }

        // Acció per tornar enrere: publica les localitzacions GPS corregides i gestiona la navegació
        protected override void OnBack()
        {
            // Corrections are published only when at least one location was recorded, so leaving
            // without changes sends nothing; the publish is not awaited, so navigation goes ahead
            // without waiting for it.
            if (ServiceGpsLocationList.Count() > 0)
                NotificationService.PublishAsync(new NotificationRefreshServiceGpsLocationMessage(this, ServiceGpsLocationList), channel: "DEFAULT");
            // Si s'ha navegat des de signatura, retorna simplement enrere
            if (NavigateFromSignature)
            {
                // The signature flag is checked before the planner flag, so when both are set the
                // screen simply goes back.
                base.OnBack();
            }
            else
            {
                // Si no s'ha navegat des del planificador, torna al menú principal
                if (!NavigateFromPlanRoute)
                {
                    // When the screen was opened from neither the signature nor the planner, it
                    // returns to the main menu instead of the previous page.
                    OnGoToMain();
                }
                else
                {
                    // Si s'ha navegat des del planificador, torna enrere normalment
                    base.OnBack();
                }
            }
        }
    }
}
