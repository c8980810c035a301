using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using PelviDor.Mobile.Busines.Entities.Operation;
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Business.Logic.Operation;
using PelviDor.Mobile.Presentation.Logic.Common;
using PelviDor.Mobile.Libraries.Interfaces.Common;
using PelviDor.Mobile.Libraries.Interfaces.Device;

namespace PelviDor.Mobile.Presentation.Logic.Views.Main
{
	using Common;
	using Common.Notifications;

	/// <summary>
	/// Presentation logic for the main job list: checks whether a job may be added to the current
	/// selection, validates a submit, and changes the list order.
	/// </summary>
	public class MainPresentation : PresentationBase, IBarcodeReaderPresentation
	{
		private IServiceReturnTypes _serviceReturnTypesList;

        protected AllServices ServicesLogic { get; private set; }
		protected IParametersManager ParametersLogic { get; private set; }

        public override bool EnsureCurrentExecutionIsLoadedOnInitialize => false;

        public BarcodeReadTypeEnum BarcodeReadType { get; set; }

        internal MainPresentation(string context) : base(context) { }

        public async Task InitializeAsync(BarcodeReadTypeEnum barcodeReadType)
        {
            await base.InitializeAsync();

            this.BarcodeReadType = barcodeReadType;

            // Both services are awaited here, so ServicesLogic and ParametersLogic stay null until
            // InitializeAsync has completed.
            ServicesLogic = await AllServices.Instance;
            ParametersLogic = await ParametersManagerFactory.LoadAndGetInstanceAsync();

			_serviceReturnTypesList = await ServiceReturnTypesFactory.LoadAndGetInstanceAsync();
		}

        /// <summary>
        /// The whole list goes in as one element, so CanSubmitAsync finds it at parameters[0] and
        /// does not spread it across the params array.
        /// </summary>
        public Task TrySubmitAsync(IList<IServicePresentation> selectedServices)
		{
			return base.TrySubmitAsync(new List<object>() { selectedServices }.ToArray());
		}

		public override async Task<bool> CanSubmitAsync(params object[] parameters)
		{
			bool canSubmit = false;

			if (parameters != null && parameters.Length >= 1)
			{
				var selectedServices = parameters[0] as IList<IServicePresentation>;
				// An empty list gives false, and the failure notification below is then published.
				canSubmit = selectedServices.Count > 0;

				if (selectedServices.Count > 0)
				{
					var allServices = await AllServices.Instance;

					// Check if can submit on each service
					foreach (var servicePresentation in selectedServices)
					{
						// Jobs are fetched one after another, and the loop stops at the first
						// whose type may not be finished.
						var service = await allServices.GetServiceAsync(servicePresentation.Id);

						if (!service.IsServiceTypeAllowedToFinish())
						{
							canSubmit = false;
							break;
						}
					}
				}
			}

			// Every false result publishes the same generic error, whatever the cause, including
			// null or missing parameters.
			if (!canSubmit)
			{
				await this.NotificationService.PublishAsync(new NotificationUnableToSubmitMessage(this, this.TextSource.GetText("Message_Error_SendingUnknown")));
			}

			return canSubmit;
		}

		/// <summary>
		/// Returns (allowed, message). The checks run in a fixed order and the first failure
		/// decides the message. A type mismatch gives false with an empty message, so the caller
		/// gets no text to show.
		/// </summary>
		public Tuple<bool, string> CanBeSelected(IServicePresentation selectedServicePresentation, IServicePresentation previousSelectedServicePresentation, IEnumerable<string> selectedServicesIDs, int selectedServicesCount, int maxAllowedServices)
		{
			var selectedService = selectedServicePresentation.Parent;

			var previousSelectedService = previousSelectedServicePresentation.Parent;

			// A null previous job gives true with an empty message, so the caller carries on as if
			// the job were allowed.
			if (previousSelectedService == null)
			{
				//El previousService nunca debería ser nulo porque este método solo es llamado desde el presenter cuando
				//IsAtLeastOneServiceSelected es true y en este caso el previousService siempre sera de la lista de selectedServices
				//En cualquier caso si fuera nulo mostraríamos el mensaje porque retornaria true

				return new Tuple<bool, string>(true, "");
			}

			//Comprobamos en primer lugar el tipo de los servicios elegidos
			if (!selectedService.IsServiceTypeCompatible(previousSelectedService.ServiceType))
			{
				return new Tuple<bool, string>(false, "");
			}

			//Ha llegado aquí es del mismo tipo

			//Comprobamos si permiten selección multiple
			if (!CheckAllowMultipleServicesSelection(selectedServicePresentation, previousSelectedServicePresentation))
			{
				var message = this.TextSource.GetText(previousSelectedService.ServiceType == ServiceTypeEnum.Delivery ? "Message_Error_MultipleDeliveriesNotAllowed" : "Message_Error_MultiplePickingsNotAllowed");
				return new Tuple<bool, string>(false, message);
			}

			//Comprobamos límite de servicios seleccionados de forma simultanea
			if (selectedServicesCount > maxAllowedServices)
			{
				var message = this.TextSource.GetText("Common_MaxNumberOfServicesSelected");
				return new Tuple<bool, string>(false, message);
			}

            //Comprobación Código asistente
            var compare2Assistants = CheckAssistantAsync(selectedService, previousSelectedService);
            if (!compare2Assistants.Result)
			{
				string assistantError = selectedService.ServiceType == ServiceTypeEnum.Delivery ? "Message_Error_Delivery_DifferentAssistantSelected" : "Message_Error_Picking_DifferentAssistantSelected";
				string message = TextSource.GetText(assistantError);
				return new Tuple<bool, string>(false, message);
			}

            //Comprobación documento de envio con posible devolución
            if (CheckDocumentCapture(selectedServicePresentation, previousSelectedServicePresentation) == false)
			{
				var message = TextSource.GetText(previousSelectedService.IsDeliveryType() ? "MainController_MsgBoxDeliveryWithCap" : "MainController_MsgBoxPickingWithCap");

                return new Tuple<bool, string>(false, message);
			}

			// Loaded here so the tax ID check can compare the new job against every selected job,
			// and not only the previous one.
			var selectedServices = ServicesLogic.GetServices(selectedServicesIDs.ToList());

            //Comprobacion NIF destinatario
            if (!CheckCustomerFiscalID(selectedService, selectedServices))
			{
				var message = TextSource.GetText("MainController_MsgBoxDifferentVAT");
				return new Tuple<bool, string>(false, message);
			}

			//Se comprueba si el servicio anterior o el nuevo requiere de documento para devolución
			//Si algún servicio requiere documento para devolución no se puede aceptar
			//Se pregunta por el método específico y no el genérico CheckDocumentReturn
			//ya que es común a picking y delivery y no interesa
			if (!CheckAllowMultipleServiceWithDocumentCapture(selectedServicePresentation, previousSelectedServicePresentation))
			{
                var message = previousSelectedService.IsDeliveryType() ? this.TextSource.GetText("MainController_MsgBoxDeliveryWithCapAndReturn") : this.TextSource.GetText("MainController_MsgBoxPickingWithCapAndReturn");
                return new Tuple<bool, string>(false, message);
			}

			return new Tuple<bool, string>(true, "");
		}

        public async Task ChangeServicesOrderAsync(ServicesOrderEnum order, IEnumerable<IServicePresentation> services = null)
		{
			var allServices = await AllServices.Instance;
			// A null services argument passes null through, not an empty list.
			await allServices.ChangeOrderAsync(order, services?.Select(s => s.Parent).ToList());
		}

	}
}
