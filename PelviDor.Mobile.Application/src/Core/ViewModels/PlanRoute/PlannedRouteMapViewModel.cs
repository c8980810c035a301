using PelviDor.Mobile.Application.Core.Messages;
using PelviDor.Mobile.Application.Core.Models.PlanRoute;
using PelviDor.Mobile.Application.Core.Models.ViewModelParameters;
using PelviDor.Mobile.Application.Core.Services;
using PelviDor.Mobile.Application.ViewModels;
using PelviDor.Mobile.Application.ViewModels.Maps;
using PelviDor.Mobile.Application.ViewModels.PlanRoute;
using PelviDor.Mobile.Business.Logic.Common;
using PelviDor.Mobile.Business.Logic.Operation;
using JalvaNex.Libraries.Utilities.Extensions;
using MvvmCross.Commands;
using Plugin.Permissions.Abstractions;
using System.Linq;
using System.Threading.Tasks;

namespace PelviDor.Mobile.Application.Core.ViewModels.PlanRoute
{
    /// <summary>
    ///     Viewmodel encargado de la visualización de la ruta planificada en un mapa
    /// </summary>
    public class PlannedRouteMapViewModel
        : PlannedRouteBaseViewModel
    {
        #region Properties

        /// <summary>
        ///     Comando encargado de mostrar un punto de servicio
        /// </summary>
        private readonly System.Windows.Input.ICommand _showPointCommand;

        /// <summary>
        ///     Comando encargado de mostrar la streetview de un punto
        /// </summary>
        private readonly System.Windows.Input.ICommand _streetViewCommand;

        /// <summary>
        ///     Comando para ver la ubicación en google maps
        /// </summary>
        private readonly System.Windows.Input.ICommand _showGoogleMapsCommand;

        /// <summary>
        ///     Título de la ubicación actual
        /// </summary>
        public override string PageTitle => TextSource.GetText("Label_PageTitle_PlannedRouteMapView");

        /// <summary>
        ///     Propiedad que indica si se puede realizar cambios del tipo de lecturas de los códigos de barra.
        /// </summary>
        public override bool CanChangeBarcodeReadType
            => false;

        /// <summary>
        ///     Comando encargado de mostrar un punto de servicio
        /// </summary>
        public System.Windows.Input.ICommand ShowPointCommand => _showPointCommand;

        /// <summary>
        ///     Comando encargado de mostrar la streetview de un punto
        /// </summary>
        public System.Windows.Input.ICommand StreetViewCommand => _streetViewCommand;

        /// <summary>
        ///     Comando para ver la ubicación en google maps
        /// </summary>
        public System.Windows.Input.ICommand ShowGoogleMapsCommand => _showGoogleMapsCommand;

        #endregion Properties

        /// <summary>
        ///     Constructor de la clase
        /// </summary>
        /// <param name="servicesFacade">Patrón Facade que encapsula un agregado de servicios</param>
        public PlannedRouteMapViewModel(IServicesFacade servicesFacade) : base(servicesFacade)
        {
            _showPointCommand = new MvxCommand<ConfirmationRouteStop>(OnShowPoint);
            _streetViewCommand = new MvxCommand<StopPoint>(OnShowStreetView);
            _showGoogleMapsCommand = new MvxCommand<StopPoint>(OnShowGoogleMaps);
        }

        #region Methods

        /// <summary>
        ///     Método para añadir las opciones específicas del ViewModel.
        /// </summary>
        /// <returns>Lista de opciones del contexto de la aplicación.</returns>
        protected override System.Collections.Generic.IList<JalvaNex.Libraries.Core.Services.ApplicationContext.Model.Interfaces.IOption>
            CreateProvidedContextCommands()
        {
            var options = base.CreateProvidedContextCommands();

            // Barcode and advance are added after the base options, so they follow them in the
            // menu order.
            options.Add(OPTION_BARCODE);
            
            options.Add(OPTION_ADVANCE);

            return options;
        }

        /// <summary>
        ///     Método encargado de actualizar las opciones del contexto de la aplicación.
        /// </summary>
        public override void UpdateAvailableContextCommands()
        {
            base.UpdateAvailableContextCommands();
        }

        /// <summary>
        ///     Evento de pulsación de una opción.
        /// </summary>
        /// <param name="selectedOptionId">Identificador externo de la opción seleccionada.</param>
        public override async Task<bool> ProcessOptionAsync(string selectedOptionId)
        {
            switch (selectedOptionId)
            {
                // These ids must match the options added in CreateProvidedContextCommands; any
                // other id falls through to the base handling.
                case "MENUITEMID_ADVANCE":
                    await ExecuteServiceAsync();
                    return true;

                case "MENUITEMID_BARCODE":
                    BarcodeToggleCommand.Execute(null);
                    return true;

                default:
                    return await base.ProcessOptionAsync(selectedOptionId);
            }
        }

        /// <summary>
        ///     Función de carga de datos basicos
        /// </summary>
        public override async Task Initialize()
        {
            //Ejecutamos función base
            await base.Initialize();

            // Cleared before the loads below, which rebuild the map data each time the screen
            // initializes.
            CurrentPlannedRoute = null;

            // Stops are loaded first, because the stop points built next and the barcode lookup
            // both read StopPoints through their ConfirmationRouteStop.
            await GetStopsAsync(ShowPointCommand, false);

            // The street view and directions commands are handed to each stop point here, so they
            // must already be created in the constructor.
            GetStopPoints(StreetViewCommand, ShowGoogleMapsCommand);

            //Carga de los waypoints en el viewModel
            await GetWayPointsAsync();
        }

        /// <summary>
        ///     Muestra el streetview de un punto
        /// </summary>
        private void OnShowStreetView(StopPoint obj)
        {
            // Value throws when the stop has no coordinates, so these commands must only be bound
            // to stop points with both latitude and longitude set.
            this.NavigateAsync<StreetViewModel, StreetViewParameters>(
                new StreetViewParameters { Latitud = obj.Latitud.Value, Longitud = obj.Longitud.Value }
            );
        }

        /// <summary>
        ///     Muestra la vista de Google maps
        /// </summary>
        private async void OnShowGoogleMaps(StopPoint obj)
        {
            // Publishes on the "DEFAULT" channel. The method is async void, so an exception here
            // is not returned to the command caller.
            await NotificationManager.PublishAsync(
                new NotificationShowMapPointDirections(
                    this, obj.Latitud.Value, obj.Longitud.Value, obj.Title), "DEFAULT"
            );
        }

        /// <summary>
        ///     Evento de selección de un punto
        /// </summary>
        private void OnShowPoint(ConfirmationRouteStop obj)
        {
            // First throws when no stop point has this title, so the stop list and StopPoints must
            // be built from the same data with matching titles. With repeated titles the first
            // match wins.
            SelectedMapPoint = StopPoints.First((p) => p.Title == obj.Title);
        }

        /// <summary>
        ///     Lectura del código de barras.
        /// </summary>
        /// <param name="barcodeText">Texto leído en el código de barras.</param>
        /// <param name="symbology">Simbología detectada.</param>
        /// <returns>Tarea del método.</returns>
        protected override async Task ProcessBarcodeReaderResultAsync(string barcodeText, JalvaNex.Plugins.Barcode.Common.SymbologyEnum symbology)
        {
            // An empty or null read is ignored silently, with no error shown to the driver.
            if (barcodeText.IsNullOrEmpty())
            {
                return;
            }

            if (ServiceBarcodeLogic.Instance.Validate(barcodeText))
            {
                var servNumber = ServiceBarcodeLogic.Instance.GetServiceNumber(barcodeText);

                // A parcel matches a stop when any child of that stop belongs to the scanned
                // service. If several stops hold it, the first one in StopPoints order is
                // selected.
                if (StopPoints.Any((s) => s.ConfirmationRouteStop.ChildrenAsObservable.Any((a) => a.Parent.Number == servNumber)))
                {
                    SelectedMapPoint = StopPoints.First((s) => s.ConfirmationRouteStop.ChildrenAsObservable.Any((a) => a.Parent.Number == servNumber));
                }
                else
                {
                    // The message takes the raw scanned text, not the derived service number, both
                    // when no stop matches and when validation fails.
                    await NotificationManager.PublishErrorNotificationAsync(string.Format(TextSource.GetText("Message_Error_MapsServiceNotFound"), barcodeText));
                }
            }
            else
            {
                await NotificationManager.PublishErrorNotificationAsync(string.Format(TextSource.GetText("Message_Error_MapsServiceNotFound"), barcodeText));
            }
        }

        /// <summary>
        ///     Acción al pulsar la opción de "Atrás"
        /// </summary>
        protected override void OnBack()
        {
            // Back always leads to the main screen rather than the previous page.
            OnGoToMain();
        }

        /// <summary>
        ///     Método encargado de procesar los datos para ir a Servicios.
        /// </summary>
        private async Task ExecuteServiceAsync()
        {
            // With no stop chosen on the map, the advance option does nothing and still reports
            // the option as handled.
            if (SelectedMapPoint == null)
                return;

            // One entry per service among the children of the stop, taken from its parent service
            // number. Several children of the same service give a single number here.
            var servicesIds = SelectedMapPoint.ConfirmationRouteStop.ChildrenAsObservable.Select(s => s.Parent.Number).Distinct().ToList();

            // Cargamos los servicios seleccionados por el usuario
            var services = (await AllServices.Instance).GetServices(servicesIds);

            // Si hay servicios de entrega mezclados con otros, nos quedamos solo con los de entrega
            if (services.Any(s => s.IsDeliveryType()))
            {
                // Only a mix is trimmed to its deliveries: a stop with only deliveries, or only
                // other kinds, keeps every service. With no delivery services at all this branch
                // never runs.
                if (services.Any(s => !s.IsDeliveryType()))
                    servicesIds = services.Where(s => s.IsDeliveryType()).Select(s => s.Number).ToList();
            }
            
            // Construimos un diccionario con los campos simulando la respuesta del servidor
            var jsonServicesId = JsonConverter.SerializeObject(servicesIds.ToDictionary(
                s => s,
                s => string.Empty));

            await NavigateAsync<ServicesDetailViewModel, ServicesDetailParameters>(
                new ServicesDetailParameters
                {
                    Mode = Mobile.Presentation.Logic.Common.InitializeModeEnum.View,
                    JsonServicesId = jsonServicesId,
                    ServicePickType = Business.Entities.Operation.ServicePickTypeEnum.FromPlanRoute,
                    LastSelectedServiceId = servicesIds.FirstOrDefault(),
                    BarcodeReadType = BarcodeReadType,
                    IsOnline = false,
                    NavigateFromMain = false,
                });
        }

        #endregion Methods
    }
}
