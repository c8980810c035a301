/*
 * Runs the return-picking step of the current execution. Each service with returns gets an
 * IReturnPickingPresentation keyed by service number. Scanned or typed numbers either mark a
 * service as picked or attach a return number to the selected service. AcceptChangesAsync writes
 * the picked flags and service-to-return pairs back into the shared CurrentExecution. Submission
 * then accepts changes, either defers to a post-scheduling assistant or finishes the execution,
 * serializes, and publishes the result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Business.Entities.Operation.Assistants;
using PelviDor.Mobile.Business.Logic.Operation;
using PelviDor.Mobile.Libraries.Interfaces.Common;
using PelviDor.Mobile.Libraries.Interfaces.Device;
using PelviDor.Mobile.Libraries.Utilities;
using PelviDor.Mobile.Presentation.Logic.Common;
using PelviDor.Mobile.Presentation.Logic.Common.Notifications;
using PelviDor.Mobile.Presentation.Logic.Views.Assign;
using MvvmCross;
using JalvaNex.Plugins.Device.Core;
using JalvaNex.Plugins.Notification.Exceptions;
using JalvaNex.Plugins.Notification.Messages.OneWay;
using JalvaNex.Plugins.Notification.Messages.TwoWay.Question;
using JalvaNex.Plugins.Notification.Messages.TwoWay.Result;

namespace PelviDor.Mobile.Presentation.Logic.Views.ReturnPicking
{
    public class ServiceReturnPickingsPresentation : PresentationBase
    {
        /// <summary>
        /// Resolved from the IoC container on every access rather than cached.
        /// </summary>
        protected IBarcodeReadFeedback BarcodeReadFeedback
        {
            get { return Mvx.IoCProvider.Resolve<IBarcodeReadFeedback>(); }
        }

        /// <summary>
        /// Each value holds its attached return number, a picked flag and a selected flag.
        /// </summary>
        public Dictionary<string, IReturnPickingPresentation> ServicesPickings { get; set; }
        public BarcodeReadTypeEnum BarcodeReadType { get; set; }

        public ServiceReturnPickingsPresentation(string context)
            : base(context)
        {
        }

        public override async Task InitializeAsync()
        {
            await base.InitializeAsync();

            ServicesPickings = new Dictionary<string, IReturnPickingPresentation>();
            // Add throws on a duplicate service number. The First call below throws
            // InvalidOperationException when no execution has returns, so at least one must exist.
            foreach (ServiceExecution scheduling in await CurrentExecution.Instance.GetExecutionsWithReturnsAsync())
            {
                var returnPickingPresentation = Mvx.IoCProvider.Resolve<IReturnPickingPresentation>();
                returnPickingPresentation.ServiceNumber = scheduling.ServiceNumber;
                ServicesPickings.Add(returnPickingPresentation.ServiceNumber, returnPickingPresentation);

                returnPickingPresentation.AssociatedServiceNumber = scheduling.ReturnServiceNumber;
                returnPickingPresentation.AssociatedServicePicked =
                    scheduling.ReturnPicked;
            }

            // Mark first service as selected.
            ServicesPickings.First().Value.Selected = true;
            BarcodeReadType = BarcodeReadTypeEnum.Normal;
        }

        public async Task ProcessBarcodeAsync(string barcode)
        {
            // An invalid barcode only publishes a delayed notice to the DEFAULT context and plays
            // the error sound; no picking state changes.
            if (!ServiceBarcodeLogic.Instance.Validate(barcode))
            {
                await NotificationService.DelayedPublishAsync(
                    new NotificationGenericMessage(this, TextSource.GetText("ServiceDetails_InvalidBarcode")),
                    "DEFAULT", true);
                await BarcodeReadFeedback.FeedbackAsync(SoundTypeEnum.Error);
                return;
            }

            string serviceNumber = ServiceBarcodeLogic.Instance.GetServiceNumber(barcode);

            await ProcessServiceNumberAsync(serviceNumber);
        }

        /// <summary>
        /// Marks serviceNumber picked, then passes the return number on. If that number is not
        /// itself a service key, it is attached to whichever service is currently selected, which
        /// need not be serviceNumber. An unknown serviceNumber throws KeyNotFoundException.
        /// </summary>
        public Task AddReturnPickingAsync(string serviceNumber, string returnNumber)
        {
            ServicesPickings[serviceNumber].AssociatedServicePicked = true;
            return ProcessServiceNumberAsync(returnNumber);
        }

        /// <summary>
        /// Clears every selection first, so at most one entry stays selected; passing false leaves
        /// none selected.
        /// </summary>
        public void ServiceSelected(string serviceNumber, bool selected)
        {
            foreach (var serv in ServicesPickings.Values)
            {
                serv.Selected = false;
            }
            ServicesPickings[serviceNumber].Selected = selected;
        }

        /// <summary>
        /// The deletion notice is published before the entry is cleared, so an unknown service
        /// number throws only after the notice has gone out.
        /// </summary>
        public async Task DeletePickedReturnAsync(string serviceNumber)
        {
            await PublishMessageAsync(TextSource.GetText("ReturnPickingController_Notification_ReturnDeleted"));
            ServicesPickings[serviceNumber].AssociatedServicePicked = false;
            ServicesPickings[serviceNumber].AssociatedServiceNumber = "";
        }

        /// <summary>
        /// Requires exactly 13 letters or digits, captured in groups of 5, 3, 3 and 2 that are
        /// never read. For example, "ABCDE12345678" matches and a 12-character value does not. A
        /// null value makes Regex.IsMatch throw ArgumentNullException.
        /// </summary>
        public bool IsValidServiceNumber(string serviceNumber)
        {
            const string regex = @"^([0-9a-zA-Z]{5})([0-9a-zA-Z]{3})([0-9a-zA-Z]{3})([0-9a-zA-Z]{2})$";
            return Regex.IsMatch(serviceNumber, regex);
        }

        public override Task AcceptChangesAsync(params object[] parameters)
        {
            CurrentExecution currentExecution = CurrentExecution.Instance;

            // Services missing from ServicesPickings keep their current ReturnPicked value.
            foreach (var serviceExecution in currentExecution.Execution.ServicesExecution)
            {
                if (ServicesPickings.ContainsKey(serviceExecution.Key))
                {
                    serviceExecution.Value.ReturnPicked = ServicesPickings[serviceExecution.Key].AssociatedServicePicked;
                }
            }

            // Rebuilt from picked entries only, mapping service number to return number. A service
            // picked by scanning its own barcode carries whatever return number it already had.
            Dictionary<string, string> pickedReturns = ServicesPickings.Values.Where(serv => serv.AssociatedServicePicked).ToDictionary(s => s.ServiceNumber, s => s.AssociatedServiceNumber);
            
            currentExecution.Execution.PickedReturns = pickedReturns;

            currentExecution.Execution.Date = DateTimeExtensions.GetCurrentDateTime(System.DateTime.Now);
            return Task.FromResult(true);
        }

        public void SetBarcodeReadType(BarcodeReadTypeEnum barcodeReadType)
        {
            BarcodeReadType = barcodeReadType;
        }

        public override async Task TrySubmitAsync(params object[] parameters)
        {
            // Counts come from PresentationContainer.ReturnPickings, not this instance's
            // dictionary. When nothing is picked the user must confirm, and only a Yes answer
            // submits.
            if (PresentationContainer.ReturnPickings.ServicesPickings.Values.Count(s => s.AssociatedServicePicked) <= 0)
            {
                NotificationGenericQuestionResult result =
                    await NotificationService.PublishAsync<NotificationGenericQuestionResult>(
                        new NotificationGenericQuestionMessage(this,
                            TextSource.GetText("ReturnPickingView_MsgBoxConfirmation_Title")), Context);

                await ProcessQuestionResponseAsync(result);
            }
            else
            {
                await DoSubmitAsync();
            }
        }

        private Task ProcessQuestionResponseAsync(NotificationGenericQuestionResult result)
        {
            if (result.Answer == NotificationTwoWayAnswersEnum.Yes)
            {
                return DoSubmitAsync();
            }

            return Task.FromResult(true);
        }

        private void ProcessQuestionError(NotificationErrorException error)
        {
            throw error.InnerException;
        }

        private async Task DoSubmitAsync()
        {
            // Runs first so the execution holds the picks before it is finished or serialized. The
            // Error default is replaced in both branches. With a post-scheduling assistant the
            // execution is not finished here, and the result is PostCheckList.
            await AcceptChangesAsync();

            Tuple<SubmitResultEnum, string> result = new Tuple<SubmitResultEnum, string>(SubmitResultEnum.Error, "");

            var currentExecution = CurrentExecution.Instance;

            if (await currentExecution.Assistant.HasAssistantAsync(ScreenEnum.PostScheduling))
            {
                result = new Tuple<SubmitResultEnum, string>(SubmitResultEnum.PostCheckList, "");
            }
            else
            {
                result = await FinishExecutionAsync();
            }

            // Serialize all changes, so even if the process is cancelled, any services executed are stored.
            await currentExecution.SerializeAsync();

            await
                NotificationService.PublishAsync(
                    new NotificationSubmitMessage(this, result.Item1, result.Item2), Context);
        }

        /// <summary>
        /// A known service key already picked gives a repeated-barcode warning; otherwise the
        /// service becomes picked. In both cases it is set selected, without clearing other
        /// selections, and a select notice goes to DEFAULT.
        /// </summary>
        private async Task ProcessServiceNumberAsync(string serviceNumber)
        {
            //code for find repeated barcode when add a new return in the "Associated services" tree
            if (ServicesPickings.ContainsKey(serviceNumber))
            {
                if (ServicesPickings[serviceNumber].AssociatedServicePicked)
                {
                    await NotificationService.DelayedPublishAsync(
                        new NotificationGenericMessage(this, TextSource.GetText("Common_Notification_RepeatedBarcode")),
                        "DEFAULT", true);
                    await BarcodeReadFeedback.FeedbackAsync(SoundTypeEnum.Warning);
                }
                else
                {
                    ServicesPickings[serviceNumber].AssociatedServicePicked = true;
                    await BarcodeReadFeedback.FeedbackAsync(SoundTypeEnum.Success);
                }
                ServicesPickings[serviceNumber].Selected = true;
                await NotificationService.PublishAsync(new NotificationSelectServiceMessage(this, serviceNumber), "DEFAULT");
            }
            else
            {
                KeyValuePair<string, IReturnPickingPresentation> selectedService =
                    ServicesPickings.Where(serv => serv.Value.Selected).Select(serv => serv).FirstOrDefault();

                // With no selected entry, the default pair has a null Value and the scan is
                // rejected with only the error sound.
                if (selectedService.Value == null)
                {
                    await BarcodeReadFeedback.FeedbackAsync(SoundTypeEnum.Error);
                    return;
                }

                //code for find repeated return in the "Associated services" tree
                int tree = ServicesPickings.Where(s => s.Value.AssociatedServiceNumber == serviceNumber).Count();

                if (tree > 0)
                {
                    ServicesPickings[selectedService.Value.ServiceNumber].AssociatedServicePicked = false;
                    await NotificationService.DelayedPublishAsync(
                        new NotificationGenericMessage(this, TextSource.GetText("Common_Notification_RepeatedBarcode")),
                        "DEFAULT", true);
                    await BarcodeReadFeedback.FeedbackAsync(SoundTypeEnum.Error);
                    return;
                }

                ServicesPickings[selectedService.Value.ServiceNumber].AssociatedServiceNumber = serviceNumber;
                ServicesPickings[selectedService.Value.ServiceNumber].AssociatedServicePicked = true;

                await BarcodeReadFeedback.FeedbackAsync(SoundTypeEnum.Success);
                await NotificationService.PublishAsync(new NotificationProcessBarcodeCompleteMessage(this), Context);
            }
        }
    }
}
