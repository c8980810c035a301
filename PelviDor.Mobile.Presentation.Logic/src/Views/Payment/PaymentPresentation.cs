/*
 * Drives the payment screen of the current execution: every value is read live from the
 * execution's payment info, and each action (changing the type or phone, requesting, cancelling,
 * verifying and submitting the order) is passed on to CurrentExecution.Instance. The payment state
 * decides which actions are offered, which message is shown and whether the user may leave the
 * screen. Submission sends the payment order, is refused with an error message unless the state is
 * Complete, and publishes either a go-to-photos or a go-back result depending on whether the
 * execution has digitizable documents.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using JalvaNex.Libraries.Utilities.Extensions;
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Business.Entities.Operation.Payment;
using PelviDor.Mobile.Business.Logic.Operation;
using PelviDor.Mobile.Presentation.Logic.Common;
using PelviDor.Mobile.Presentation.Logic.Common.Notifications;


namespace PelviDor.Mobile.Presentation.Logic.Views.Payment
{
    public class PaymentPresentation : PresentationBase
    {
        /// <summary>
        /// The payment of the current execution.
        /// </summary>
        protected MobilePaymentInfo PaymentInfo => CurrentExecution.Instance.Execution.PaymentInfo;

        /// <summary>
        /// State of the payment of the current execution.
        /// </summary>
        public MobilePaymentStateEnum PaymentState => PaymentInfo.State;

        /// <summary>
        /// A request is allowed before any was made (Success is the state not started) and after
        /// one was cancelled (Error), so a cancelled order can be requested again.
        /// </summary>
        public bool AllowPaymentRequest => PaymentState == MobilePaymentStateEnum.Success
            || PaymentState == MobilePaymentStateEnum.Error;
        /// <summary>
        /// Cancelling and confirming are offered only while a request is waiting for its outcome
        /// (Pending).
        /// </summary>
        public bool AllowPaymentCancelation => PaymentState == MobilePaymentStateEnum.Pending;
        public bool AllowPaymentConfirmation => PaymentState == MobilePaymentStateEnum.Pending;

        /// <summary>
        /// Leaving the screen is blocked while a request is pending, so the user must first cancel
        /// or confirm the open order.
        /// </summary>
        public bool CanGoBack => PaymentState != MobilePaymentStateEnum.Pending;
       

        public string MobileNumber => PaymentInfo.PhoneNumber;
        
        public IList<MobilePaymentTypeEnum> AvailablePaymentTypes => PaymentInfo.AvailablePaymentTypes;
        public MobilePaymentTypeEnum PaymentType => PaymentInfo.SelectedPaymentType;

        public bool AllowPaymentActions => PaymentType == MobilePaymentTypeEnum.ShowCode;

        /// <summary>
        /// Joined with PaymentInfo.ErrorCode in GetMessage to form a resource key; for example,
        /// error code 42 gives Message_Payment_Code_42.
        /// </summary>
        private readonly string RESOURCES_MESSAGE_CODE_PREFIX = "Message_Payment_Code_";

        public PaymentPresentation(string context) : base(context)
        {
        }

        /// <summary>
        /// Both setters write through the execution and nothing is cached here, so the properties
        /// above show whatever PaymentInfo holds afterwards.
        /// </summary>
        public async Task SetPaymentTypeAsync(MobilePaymentTypeEnum paymentType)
        {
            await CurrentExecution.Instance.UpdatePaymentTypeAsync(paymentType);
        }

        public async Task SetMobileNumberAsync(string phoneNumber)
        {
            await CurrentExecution.Instance.UpdatePaymentPhoneAsync(phoneNumber);
        }

        public override Task InitializeAsync()
        {
            return base.InitializeAsync();
        }

        /// <summary>
        /// Any service type other than Delivery gets the picking title.
        /// </summary>
        public string GetTitle()
        {
            const string method = nameof(GetTitle);
            var title = string.Empty;

            LogMethodEnterAsync(method);

            try
            {
                if (PaymentInfo.ServiceType == ServiceTypeEnum.Delivery)
                {
                    title = TextSource.GetText("Label_Page_Title_Payment_Delivery");
                }
                else
                {
                    title = TextSource.GetText("Label_Page_Title_Payment_Picking");
                }
            }
            catch (Exception ex)
            {
                LogMethodErrorAsync(method, ex);
                throw;
            }
            LogMethodExitAsync(method, title);
            return title;
        }

        public string GetSubTitle()
        {
            const string method = nameof(GetSubTitle);
            var subtitle = string.Empty;

            LogMethodEnterAsync(method);

            try
            {
                if (PaymentInfo.ServiceType == ServiceTypeEnum.Delivery)
                {
                    // For both service types, the template receives the number of services as its
                    // first argument and the number of volumes as its second.
                    subtitle = TextSource
                        .GetText("Label_Page_SubTitle_Payment_Delivery_Template")
                        .SafeFormatTemplate(PaymentInfo.NumberOfServices, PaymentInfo.NumberOfVolumes);
                }
                else
                {
                    subtitle = TextSource
                        .GetText("Label_Page_SubTitle_Payment_Picking_Template")
                        .SafeFormatTemplate(PaymentInfo.NumberOfServices, PaymentInfo.NumberOfVolumes);
                }

                LogMethodExitAsync(method, subtitle);
            }catch(Exception ex)
            {
                LogMethodErrorAsync(method, ex);
                throw;
            }
            return subtitle;
        }

        public string GetFormattedAmount()
        {
            // Custom format with thousands grouping, two to three decimals and a trailing euro
            // sign; separators follow the current culture. With comma grouping and a period
            // decimal, 1234.5 gives 1,234.50€, 1234.5678 rounds to 1,234.568€, and 0.5 gives .50€
            // because the integer part has no required digit.
            return PaymentInfo.Amount.ToString("#,#.00#€");
        }

        public async Task SetPaymentOrderAsync()
        {
            await CurrentExecution.Instance.SetPaymentOrderAsync();
        }

        public async Task CancelPaymentOrderAsync()
        {
            await CurrentExecution.Instance.CancelPaymentOrderAsync();
        }

        public async Task VerifyPaymentOrderAsync()
        {
            await CurrentExecution.Instance.VerifyPaymentOrderAsync();
        }

        public string GetMessage()
        {
            var result = string.Empty;
            // A non-empty error code takes precedence over the message for the state.
            if (!PaymentInfo.ErrorCode.IsNullOrEmpty())
            {
                result = TextSource.GetText($"{RESOURCES_MESSAGE_CODE_PREFIX}{PaymentInfo.ErrorCode}");
            }
            else
            {
                // A state other than these four leaves the message empty.
                switch (PaymentState)
                {
                    case MobilePaymentStateEnum.Success:
                        result = TextSource.GetText("Message_Payment_RequestPayment");
                        break;
                    case MobilePaymentStateEnum.Pending:
                        result = TextSource.GetText("Message_Payment_ConfirmPayment");
                        break;
                    case MobilePaymentStateEnum.Error:
                        result = TextSource.GetText("Message_Payment_PaymentCanceled");
                        break;
                    case MobilePaymentStateEnum.Complete:
                        result = TextSource.GetText("Message_Payment_PaymentComplete");
                        break;
                }
            }
            return result;
        }

        public async override Task TrySubmitAsync(params object[] parameters)
        {
            // The payment order is submitted before the base submission runs, whatever the current
            // payment state.
            await CurrentExecution
                .Instance
                .SubmitPaymentOrderAsync();

            await base.TrySubmitAsync(parameters);
        }

        public async override Task<bool> CanSubmitAsync(params object[] parameters)
        {
            // Submission is refused with a generic error message until the payment is Complete;
            // only then are the base checks consulted.
            if (PaymentState != MobilePaymentStateEnum.Complete)
            {
                await PublishSubmitMessageAsync(
                    SubmitResultEnum.Error,
                    TextSource.GetText("Common_UnableToSubmit"));

                return false;
            }

            return await base.CanSubmitAsync(parameters);
        }

        protected override async Task DoSubmitAsync(params object[] parameters)
        {
            try
            {
                // The next page is photo capture when the execution has digitizable documents, and
                // otherwise the return to the OK flow.
                var submitResult = CurrentExecution.Instance.HasDigitizableDocuments ? SubmitResultEnum.GoToPhotos : SubmitResultEnum.GoBackToOk;

                await PublishSubmitMessageAsync(submitResult);
            }
            catch (Exception ex)
            {
                await LogMethodErrorAsync("DoSubmit", ex);
                throw;
            }
        }
    }
}
