/*
 * Turns messages of the confirmed-service type into display rows, exposes a configured phone
 * number for a call action, and processes every listed message on submit. InitializeAsync must run
 * before DoSubmitAsync, because submit walks the Confirmations list that InitializeAsync fills. If
 * loading fails, the list is set to empty instead. Both methods log failures; submit then
 * publishes Concluded or Error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using JalvaNex.Libraries.Utilities.Extensions;
using PelviDor.Mobile.Business.Entities.Common;
using PelviDor.Mobile.Business.Entities.Messaging;
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Business.Logic.Common;
using PelviDor.Mobile.Business.Logic.Messaging;
using PelviDor.Mobile.Libraries.Utilities;
using PelviDor.Mobile.Presentation.Logic.Common;
using PelviDor.Mobile.Presentation.Logic.Common.Notifications;
using MvvmCross.Plugin.PhoneCall;
namespace PelviDor.Mobile.Presentation.Logic.Views.Confirmations
{

    /// <summary>
    /// A display row built from one message. ID holds the message key, which submit uses to fetch
    /// the message again.
    /// </summary>
    public class Confirmation
    {
        internal string ID { get; set; }
        public string ServiceNumber { get; internal set; }
        public string Description { get; internal set; }
        public string SignerName { get; internal set; }
        public string FinishDate { get; internal set; }
        public bool HasPickedReturnsInfo { get; internal set; }
        public string PickReturnsInfo { get; internal set; }
        public ServiceTypeEnum ServiceType { get; internal set; }
    }

    public class ServiceConfirmationsPresentation : PresentationBase
    {
        private IMvxPhoneCallTask _phoneCallManager;
        protected IMvxPhoneCallTask PhoneCallManager
        {
            get
            {
                // Resolved from the MvvmCross IoC container on first access and cached in the
                // field for later calls.
                return _phoneCallManager ?? (_phoneCallManager = MvvmCross.Mvx.IoCProvider.Resolve<IMvxPhoneCallTask>());
            }
        }

        public IList<Confirmation> Confirmations { get; private set; }
        /// <summary>
        /// Defaults to 0, both from the parameter lookup's default and when initialization fails
        /// before this value is read.
        /// </summary>
        public int PhoneNumber { get; private set; }

        public ServiceConfirmationsPresentation(string context) : base(context) { }

        public override async Task InitializeAsync()
        {
            try
            {
                await base.InitializeAsync();

                var messages = await (await MessagesList.Instance).GetMessagesAsync(MessageTypeEnum.ConfirmedService);
                // Each message becomes one row. A date of 5 March 14:07 is formatted as "05/03
                // 14:07", and a null date gives "". HasPickedReturnsInfo is true only when Notes
                // is non-empty and parses to Delivery.
                Confirmations = messages.Select(msg => new Confirmation
                {
                    Description = msg.MessageText,
                    FinishDate = msg.Date == null ? "" : string.Format("{0:dd/MM HH:mm}", msg.Date.Value),
                    HasPickedReturnsInfo = !string.IsNullOrEmpty(msg.Notes) && msg.Notes.Parse2Enum<ServiceTypeEnum>(false) == ServiceTypeEnum.Delivery,
                    PickReturnsInfo = msg.Subject.IsNullOrEmpty() ? "" : msg.Subject.Parse2Enum<UnconfirmedServicesReturnEnum>(false).GetStringVal(),
                    ServiceNumber = msg.Sender,
                    SignerName = msg.Recipient,
                    ID = msg.MessagePK,
                    ServiceType = msg.Notes.Parse2Enum<ServiceTypeEnum>(false),
                }).ToList();

                PhoneNumber = await ParametersManagerFactory.GetParamAsync(ParametersEnum.WMPhone, 0);
            }
            catch (Exception ex)
            {
                await LogMethodErrorAsync("ServiceConfirmations.Initialize", ex);
                // After any failure the list is replaced with an empty one, so the view and submit
                // see no rows. PhoneNumber keeps whatever value it had.
                Confirmations = new List<Confirmation>();
            }
        }

        protected override async Task DoSubmitAsync(params object[] parameters)
        {
            try
            {
                var confirmationMesages = await MessagesList.Instance;
                // Messages are fetched and processed one at a time. If one throws, the loop stops,
                // messages already processed stay processed, and Error is published.
                foreach (var confirmation in Confirmations)
                {
                    var message = await confirmationMesages.GetMessageAsync(confirmation.ID);
                    await ServiceConfirmations.Instance.ProcessActionAsync(MessageActionsEnum.Process, message);
                }
                await PublishSubmitMessageAsync(SubmitResultEnum.Concluded, "");
            }
            catch (Exception ex)
            {
                await LogMethodErrorAsync("ServiceConfirmations.TrySubmit", ex);
                await PublishSubmitMessageAsync(SubmitResultEnum.Error, "");
            }
        }

        public void DoPhoneCall()
        {
            // The number is passed as its decimal text, with null as the first argument.
            PhoneCallManager.MakePhoneCall(null, PhoneNumber.ToString());
        }
    }
}
