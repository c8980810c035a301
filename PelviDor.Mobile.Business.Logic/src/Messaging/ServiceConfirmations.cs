/*
 * Handles the cancellation of a service confirmation message and queues a matching upload. It
 * removes the message and its self-generated reminder from the shared list. It then builds a
 * pickup or delivery confirmation operation and adds it to MobileOperationsList. Any action other
 * than CancelMessage does nothing. ProcessMessageAsync reads Sender, Subject, Notes and Date into
 * the confirmation model.
 */
using PelviDor.Mobile.Business.Entities.Messaging;
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Business.Entities.Operation.OperationsModels;
using PelviDor.Mobile.Business.Entities.Sync;
using PelviDor.Mobile.Business.Logic.MobileOperations;
using PelviDor.Mobile.Business.Logic.Sync;
using JalvaNex.Libraries.Utilities.Extensions;
using Microsoft.AppCenter.Crashes;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Globalization;
using PelviDor.Mobile.Libraries.Utilities;
using PelviDor.Mobile.Libraries.Logging;

namespace PelviDor.Mobile.Business.Logic.Messaging
{
    public class ServiceConfirmations : MessageBaseClass
    {
        private static ServiceConfirmations _instance;
        public static ServiceConfirmations Instance => _instance ?? (_instance = new ServiceConfirmations());

        private ServiceConfirmations()
        {
        }

        public override async Task ProcessActionAsync(MessageActionsEnum action, Message message)
        {
            var messagesList = await MessagesList.Instance;

            if (action == MessageActionsEnum.CancelMessage)
            {
                // The message is removed before its reminder is looked up.
                await messagesList.RemoveEntityAsync(message.MessagePK);

                // The reminder is a SelfMessage whose Subject is the ServiceConfirmation kind and
                // whose MessageText holds the cancelled message's key. Only the first match is
                // removed.
                var pendingMessage = (await messagesList
                        .GetMessagesAsync(MessageTypeEnum.SelfMessage))
                    .Where(m => m.MessageText == message.MessagePK && m.Subject == MessageKindEnum.ServiceConfirmation.ToString())
                    .FirstOrDefault();

                if (pendingMessage != null)
                {
                    await messagesList.RemoveEntityAsync(pendingMessage.MessagePK);
                }

                // Notes holds the service type. Pickup gives PickupConfirmation; any other value
                // gives DeliveryConfirmation.
                var operationType =
                    message.Notes.Parse2Enum<ServiceTypeEnum>() == ServiceTypeEnum.Pickup
                        ? OperationTypeEnum.PickupConfirmation
                        : OperationTypeEnum.DeliveryConfirmation;
                // Each queued operation gets a new GUID.
                await MobileOperationsList.Instance.AddOperationAsync(
                    operationType,
                    await this.ProcessMessageAsync(operationType, action, message),
                    Guid.NewGuid());
            }
        }

        protected override async Task<UploadOperation> ProcessMessageAsync(OperationTypeEnum operationType, MessageActionsEnum action, Message message)
        {
            string details = "";
            string information = "";
            var confirmation = new MobileOperationServiceConfirmationModel();
            // For any other action, the model stays empty and Details and Information stay "".
            if (action == MessageActionsEnum.CancelMessage)
            {
                details = message.Sender;
                // Subject holds the outcome of the return for the service.
                UnconfirmedServicesReturnEnum retVal = message.Subject.Parse2Enum<UnconfirmedServicesReturnEnum>();
                // Information is filled only for pickups; a delivery confirmation carries an empty
                // string.
                if (message.Notes.Parse2Enum<ServiceTypeEnum>() == ServiceTypeEnum.Pickup)
                {
                    information = retVal.GetStringVal();
                }
                confirmation.ServiceNumber = message.Sender;
                // Date must have a value; it is formatted with the device's current culture.
                confirmation.ServiceDate = message.Date.Value.ToString(CultureInfo.CurrentCulture);
                // An Unknown outcome leaves PickedReturn unset; otherwise PickedReturn is true
                // only for Picked.
                if (retVal != UnconfirmedServicesReturnEnum.Unknown)
                {
                    confirmation.PickedReturn = (retVal == UnconfirmedServicesReturnEnum.Picked);
                }
            }

            var mobileOperation = await MobileOperationsFactory.GetUploadOperationAsync(
                operationType,
                confirmation,
                "");
            // These are set after the factory call, so they replace whatever the factory put in
            // Details and Information.
            mobileOperation.Details = details;
            mobileOperation.Information = information;
            return mobileOperation;
        }

        public override Task<int> GetClassificationAsync(Message message)
        {
            return Task.FromResult(0);
        }
    }
}
