/*
 * Builds and edits the per-service amounts shown when valuing the current operation execution.
 * InitializeAsync reads the shared CurrentExecution singleton into one IAmountsPresentation per
 * service execution, a fiscal-id presentation and a running ITotalsPresentation. Volume changes
 * and selection toggles edit those items. UpdateTotals recomputes the totals from them.
 * SaveTotalsInExecutionAsync writes them back into the execution. DoSubmitAsync saves, sets
 * payment info and publishes which step follows. InitializeAsync must run before the other
 * members, because they read Amounts, Total and Identification. An execution-updated notification
 * clears all three.
 */
using MvvmCross;
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Business.Entities.Operation.PointCorners;
using PelviDor.Mobile.Business.Logic.Notifications;
using PelviDor.Mobile.Business.Logic.Operation;
using PelviDor.Mobile.Busines.Entities.Operation;
using PelviDor.Mobile.Libraries.Interfaces.Operation.Reference;
using PelviDor.Mobile.Presentation.Logic.Common;
using PelviDor.Mobile.Presentation.Logic.Common.Notifications;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using JalvaNex.Libraries.Utilities.Extensions;
using JalvaNex.Plugins.Notification;
using JalvaNex.Plugins.Notification.Core;

namespace PelviDor.Mobile.Presentation.Logic.Views.Amounts
{
    public class ServiceAmountsPresentation : PresentationBase
    {
        #region Private Fields

        /// <summary>
        /// Token from the execution-updated subscription made in the constructor.
        /// </summary>
        private SubscriptionToken _executionUpdatedToken;
        private string _title = "";
        private string _subTitle = "";

        #endregion

        #region Public Properties

        public ITotalsPresentation Total { get; private set; }

        public IList<IAmountsPresentation> Amounts { get; private set; }

        public IFiscalIdPresentation Identification { get; private set; }

        public string Title { 
            get
            {
                return _title;
            }
            private set
            {
                _title = value;
            } }

        public string SubTitle
        {
            get
            {
                return _subTitle;
            }
            private set
            {
                _subTitle = value;
            }
        }

        /// <summary>
        /// Sums VolumesToDeliver over every service whether or not it is Selected, and yields 0
        /// before InitializeAsync creates Amounts. It can therefore differ from
        /// Total.SelectedVolumes, which counts only selected services.
        /// </summary>
        public int SelectedVolumesTotal => Amounts?.Sum(s => s.VolumesToDeliver) ?? 0;

        #endregion

        #region Constructor

        public ServiceAmountsPresentation(string context) : base(context)
        {
            _executionUpdatedToken = NotificationService.Subscribe<NotificationExecutionUpdatedMessage>(OnCurrentExecutionUpdatedAsync);
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Rebuilds the whole screen state from CurrentExecution.Instance. It resolves a fresh
        /// totals object and list, builds one item per entry of ServicesExecution, then computes
        /// totals and, last, the titles, because the titles read the populated Amounts. Errors are
        /// logged and rethrown.
        /// </summary>
        public override async Task InitializeAsync()
        {
            var logMethod = "Initialize";
            await LogMethodEnterAsync(logMethod);
            try
            {
                await base.InitializeAsync();
                Total = Mvx.IoCProvider.Resolve<ITotalsPresentation>();
                Amounts = new List<IAmountsPresentation>();

                CurrentExecution execution = CurrentExecution.Instance;
                await LogMethodPointAsync(logMethod, $"CurrentExecution is null: {execution.Execution == null}");

                Identification = GetFiscalIdPresentation(execution.Execution);

                Amounts.Clear();
                await LogMethodPointAsync(logMethod, $"ServicesExecution is null: {execution.Execution.ServicesExecution == null}");
                await LogMethodPointAsync(logMethod, $"Services ids : {string.Join(";",execution.Execution.ServicesExecution.Keys.Select(k=>k).ToArray())}");

                foreach (KeyValuePair<string, ServiceExecution> serviceExecution in execution.Execution.ServicesExecution)
                {
                    await LogMethodPointAsync(logMethod, $"Getting info from service: {serviceExecution.Key}");

                    var item = Mvx.IoCProvider.Resolve<IAmountsPresentation>();
                    item.ServiceType = serviceExecution.Value.ServiceType;
                    item.ServiceNumber = serviceExecution.Value.ServiceNumber;
                    item.Volumes = serviceExecution.Value.VolumesTotal;
                    // Both the editable count and its previous value start at the volumes already
                    // processed, so an untouched item reports no change.
                    item.VolumesToDeliver = serviceExecution.Value.VolumesProcessed;
                    item.PreviousVolumesToDeliver = serviceExecution.Value.VolumesProcessed;
                    item.ReembursementType = serviceExecution.Value.ReembursementType;
                    item.ReembursementAbs = serviceExecution.Value.ReembursementAbs;
                    item.Reembursement = serviceExecution.Value.Reembursement;
                    item.CommitionType = serviceExecution.Value.CommitionType;
                    // The selection flag starts from whether shipping cost was already paid for
                    // this service.
                    item.Selected = serviceExecution.Value.ShippingCostPaid;
                    item.ShippingCost = serviceExecution.Value.ShippingCostReference;
                    item.ShippingCostSelectable = serviceExecution.Value.ShippingCostSelectable;
                    item.VolumeManagement = serviceExecution.Value.VolumeManagement;
                    // Reimbursement counts toward totals unless the parent is a picking service
                    // whose reimbursement type is ServicesList.
                    item.CanSumReembursement = !serviceExecution.Value.Parent.IsPickingType()
                        || serviceExecution.Value.ReembursementType != ServiceReimbursementTypeEnum.ServicesList;
                    // Both restriction flags come from asynchronous queries on the parent service
                    // and are awaited once per service.
                    item.ServiceWithoutAllVolumesReadNotAllowed = await serviceExecution.Value.Parent.ServiceWithUnreadVolumesNotAllowed();
                    item.PartialServiceNotAllowed = await serviceExecution.Value.Parent.PartialServiceNotAllowed();
                    Amounts.Add(item);
                }

                await LogMethodPointAsync(logMethod, "Updating totals");
                UpdateTotals();

                Title = GetTitle();
                SubTitle = GetSubTitle();
            }
            catch (Exception ex)
            {
                await LogMethodErrorAsync(logMethod, ex);
                throw;
            }
            await LogMethodExitAsync(logMethod);
        }

        /// <summary>
        /// The fiscal id comes first from the execution's ServiceAmountsVat. When that is empty, it
        /// falls back to the trimmed CustomerFiscalID of the first service that has one.
        /// HadPreviousID is true only if such a service id is non-empty after trimming. AskID is
        /// true if any service requires asking the client id during valorization, and it overrides
        /// the earlier false.
        /// </summary>
        private IFiscalIdPresentation GetFiscalIdPresentation(OperationExecution execution)
        {
            IFiscalIdPresentation item = Mvx.IoCProvider.Resolve<IFiscalIdPresentation>();

            item.FiscalID = execution.ServiceAmountsVat;
            item.AskID = false;

            string customerFiscalId = "";
            var serviceWithFiscalId = execution.ServicesExecution.Values.FirstOrDefault(s => !string.IsNullOrEmpty(s.CustomerFiscalID));
            if (serviceWithFiscalId != null)
            {
                customerFiscalId = serviceWithFiscalId.CustomerFiscalID.Trim();

                if (string.IsNullOrEmpty(item.FiscalID))
                    item.FiscalID = customerFiscalId.Trim();
            }

            item.HadPreviousID = !string.IsNullOrEmpty(customerFiscalId);
            item.AskID = execution.ServicesExecution.Values.Any(s => s.MustAskClientIdInValorization);

            return item;
        }

        /// <summary>
        /// Lowers the count by one but never below 1. For example, 3 becomes 2 and 1 stays 1, while
        /// a count already at 0 stays 0.
        /// </summary>
        public Task RemoveVolumeAsync(IAmountsPresentation amountsPresentation)
        {
            Func<int, int, int> updateVolumesFunc = (deliveredVolumes, maxVolumesAllowed) =>     
                deliveredVolumes <= 1 ? deliveredVolumes : deliveredVolumes - 1;

             return ChangeVolumesAsync(updateVolumesFunc, amountsPresentation, "RemoveVolumeAsync");
        }

        /// <summary>
        /// Raises the count by one up to MaxVolumesAllowed. For example, 4 with a maximum of 5
        /// becomes 5, and 5 stays 5. The count stays unchanged when partial service is not allowed.
        /// </summary>
        public Task AddVolumeAsync(IAmountsPresentation amountsPresentation)
        {
            Func<int, int, int> updateVolumesFunc = (deliveredVolumes, maxVolumesAllowed) =>
               amountsPresentation.PartialServiceNotAllowed || deliveredVolumes >= maxVolumesAllowed ? deliveredVolumes : deliveredVolumes + 1;

            return ChangeVolumesAsync(updateVolumesFunc, amountsPresentation, "AddVolumeAsync");
        }

        /// <summary>
        /// Shared path for both volume buttons. It applies the update rule to the item, writes all
        /// amounts into the execution, recomputes the titles and publishes a volumes-changed
        /// notification.
        /// </summary>
        private async Task ChangeVolumesAsync(Func<int, int, int> updateVolumesFunc, IAmountsPresentation amountsPresentation, string logMethod)
        {
            // When partial service is not allowed but unread volumes are allowed, the count is not
            // edited at all. A warning with sound is shown instead, worded for delivery or
            // picking, and nothing is saved.
            if (amountsPresentation.PartialServiceNotAllowed && !amountsPresentation.ServiceWithoutAllVolumesReadNotAllowed)
            {
                var message = TextSource.GetText(CurrentExecution.Instance.Execution.IsDeliveryType() 
                    ? "Message_Info_Delivery_CannotReadMoreThanTotalVolumes" : "Message_Info_Picking_CannotReadMoreThanTotalVolumes");

                await NotificationService.PublishAsync(
                    new JalvaNex.Plugins.Notification.Messages.OneWay.NotificationGenericMessage(this, message, JalvaNex.Plugins.Notification.Messages.NotificationModeEnum.Sound, JalvaNex.Plugins.Notification.Messages.NotificationSeverityEnum.Warning));

                return;
            }

            amountsPresentation.VolumesToDeliver = updateVolumesFunc(amountsPresentation.VolumesToDeliver, amountsPresentation.MaxVolumesAllowed);

            // Persisting here uses Total.TotalPayment as it stands at this point.
            await SaveTotalsInExecutionAsync(CurrentExecution.Instance);

            Title = GetTitle();
            SubTitle = GetSubTitle();

            await NotificationService.PublishAsync(new NotificationValorizationVolumesChangedMessage(this));
        }


        /// <summary>
        /// Flips the item's Selected flag and recomputes totals in memory. Nothing is written to
        /// the execution until SaveTotalsInExecutionAsync runs on a volume change or on submit.
        /// </summary>
        public async Task ToggleAmountsSelectionAsync(IAmountsPresentation amountsPresentation)
        {
            var logMethod = "ToggleAmounts";
            await LogMethodEnterAsync(logMethod, amountsPresentation.ServiceNumber);
            try
            {
                bool previousState = amountsPresentation.Selected;
                amountsPresentation.Selected = !previousState;

                await LogMethodPointAsync(logMethod, "Updating totals");
                UpdateTotals();
            }
            catch (Exception ex)
            {
                await LogMethodErrorAsync(logMethod, ex);
                throw;
            }
            await LogMethodExitAsync(logMethod);
        }

        /// <summary>
        /// Copies the current fiscal id into the execution's ServiceAmountsVat. It builds the
        /// fiscal-id presentation first if InitializeAsync never set it. Errors are logged and not
        /// rethrown.
        /// </summary>
        public override async Task AcceptChangesAsync(params object[] parameters)
        {
            var logMethod = "ServiceAmountsPresentation.AcceptChangesAsync";
            var execution = CurrentExecution.Instance;
            try
            {
                if (Identification == null)
                    Identification = GetFiscalIdPresentation(execution.Execution);

                execution.Execution.ServiceAmountsVat = Identification.FiscalID;
            }
            catch (Exception ex)
            {
                 await LogMethodErrorAsync(logMethod, ex);   
            }
        }

        /// <summary>
        /// Replaces only the in-memory fiscal id. AcceptChangesAsync is what moves it into the
        /// execution.
        /// </summary>
        public void AddIdentification(string identification)
        {
            var logMethod = "AddIdentification";

            LogMethodEnterAsync(logMethod, identification);

            try
            {
                Identification.FiscalID = identification;
            }
            catch (Exception ex)
            {
                LogMethodErrorAsync(logMethod, ex);
                throw;
            }

            LogMethodExitAsync(logMethod);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Picking executions always get the picking title. Otherwise the title is partial delivery
        /// when fewer volumes are set to deliver than exist in total. For example, 3 of 5 volumes
        /// gives partial delivery, and 5 of 5 gives full delivery.
        /// </summary>
        private string GetTitle()
        {
            var logMethod = "GetTitle";
            string newValue = "";

            LogMethodEnterAsync(logMethod);
            try
            {
                var allVolumesTotal = Amounts?.Sum(s => s.Volumes) ?? 0;
                var selectedVolumesTotal = SelectedVolumesTotal;

                if (CurrentExecution.Instance.Execution.IsPickingType())
                    newValue = TextSource.GetText("ServiceAmountsView_SpinControl_Title_Picking");
                else
                    newValue = selectedVolumesTotal < allVolumesTotal ? TextSource.GetText("ServiceAmountsView_SpinControl_Title_PartialDelivery") : TextSource.GetText("ServiceAmountsView_SpinControl_Title_Delivery");
      
            }
            catch (Exception ex)
            {
                LogMethodErrorAsync(logMethod, ex);
                throw;
            }
            LogMethodExitAsync(logMethod, newValue);
            return newValue;
        }

        /// <summary>
        /// Formats the localized subtitle with the service count as the first argument and
        /// SelectedVolumesTotal as the second. The template differs for picking and delivery.
        /// </summary>
        private string GetSubTitle()
        {
            var logMethod = "GetSubTitle";
            LogMethodEnterAsync(logMethod);
            try
            {
                var serviceCount = Amounts?.Count ?? 0;

                var volumeSelectedCount = SelectedVolumesTotal;
                LogMethodExitAsync(logMethod, $"Services count: {serviceCount}", $"Selected Vols: {volumeSelectedCount}");

                if (CurrentExecution.Instance.Execution.IsPickingType())
                    return string.Format(TextSource.GetText("ServiceAmountsView_SpinControl_SubTitle_Picking"), serviceCount, volumeSelectedCount);
                else 
                    return string.Format(TextSource.GetText("ServiceAmountsView_SpinControl_SubTitle_Delivery"), serviceCount, volumeSelectedCount);

            }
            catch (Exception ex)
            { 
                LogMethodErrorAsync(logMethod, ex);
                throw;
            }
        }

        /// <summary>
        /// Saves the amounts, then sets payment info, then picks the next step. The order matters
        /// because payment info is set after the amounts are written. The next step is
        /// ProcessPayment when payment is obligatory. Otherwise it is DigitalizeDocument if there
        /// are digitizable documents, and BasicExecutionData if not. The result is published on
        /// this presentation's Context.
        /// </summary>
        protected override async Task DoSubmitAsync(params object[] parameters)
        {
            var context = "ServiceAmountsPresentation.DoSubmitAsync";
            try
            {
                var currentExecution = CurrentExecution.Instance;

                await SaveTotalsInExecutionAsync(currentExecution);

                await currentExecution.SetPaymentInfoAsync();

                var resultEnum = SubmitResultEnum.ProcessPayment;

                if (!currentExecution.HasObligatoryPayment)
                    resultEnum = currentExecution.HasDigitizableDocuments ? SubmitResultEnum.DigitalizeDocument : SubmitResultEnum.BasicExecutionData;

                await NotificationService.PublishAsync(
                       new NotificationSubmitMessage(this, resultEnum),
                       Context);
            }
            catch (Exception ex)
            {
                // Before rethrowing, the exception is annotated with whether the execution is null
                // and, when present, its parent service number and its service keys and numbers.
                // Missing values are replaced by "empty" or "nullservice".
                var execution = CurrentExecution.Instance.Execution;

                ex.Data.Add("execution_null", CurrentExecution.Instance.Execution == null);

                if (execution != null)
                {
                    string parentServiceNumber = execution.ParentServiceNumber ?? "empty";
                    ex.Data.Add("parentServiceNumber", parentServiceNumber);

                    string executionKeys = execution.ServicesExecution != null ? string.Join(";", execution.ServicesExecution.Select(s => s.Key)) : "empty";
                    ex.Data.Add("executionKeys", executionKeys);

                    string executionServiceNumbers = execution.ServicesExecution != null ? string.Join(";", execution.ServicesExecution.Select(s => s.Value?.Parent?.Number ?? "nullservice")) : "empty";
                    ex.Data.Add("executionServiceNumbers", executionServiceNumbers);
                }

                await LogMethodErrorAsync(context, ex);
                throw;
            }
        }

        /// <summary>
        /// Loads all point-corner states and point corners, then hands the execution the total
        /// payment and one AmountsInfo per service. Reimbursement is zeroed where it cannot be
        /// summed. Shipping cost counts as paid only when it is both selectable and selected.
        /// </summary>
        private async Task SaveTotalsInExecutionAsync(CurrentExecution currentExecution, bool persistInfo = true)
        {
            var pointCornerStates = await Mvx.IoCProvider.Resolve<IPointCornerStatesList>().GetAllPointCornerStatesAsync();

            var pointCorners = await Mvx.IoCProvider.Resolve<IPointCornersList>().GetPointCornersAsync();

            await currentExecution.SetAmountsAsync(Total.TotalPayment, Amounts.Select(amount => new AmountsInfo
            {
                ProcessedVolumes = amount.VolumesToDeliver,
                Reembursement = amount.CanSumReembursement ? amount.Reembursement : decimal.Zero,
                ServiceNumber = amount.ServiceNumber,
                ShippingCostPaid = amount.ShippingCostSelectable && amount.Selected
            }), pointCornerStates, pointCorners);
        }

        /// <summary>
        /// Resets every total, then adds up per service. Selected services contribute their count,
        /// their volumes and, when selectable, their shipping cost. Summable reimbursements are
        /// added whether or not the service is selected. For example, A is selected with 3 volumes,
        /// a selectable shipping cost of 5 and a summable reimbursement of 10, and B is unselected
        /// with a summable reimbursement of 20. That gives 1 service, 3 volumes, an amount of 5, a
        /// reimbursement of 30 and a payment of 35.
        /// </summary>
        private void UpdateTotals()
        {
            Total.SelectedServices = 0;
            Total.SelectedVolumes = 0;
            Total.TotalAmount = decimal.Zero;
            Total.TotalReembursement = decimal.Zero;
            Total.TotalPayment = decimal.Zero;
            Total.ServiceType = CurrentExecution.Instance.Execution.ServiceType;

            foreach (var service in Amounts)
            {
                Total.SelectedServices += service.Selected ? 1 : 0;
                Total.SelectedVolumes += service.Selected ? service.VolumesToDeliver : 0;

                Total.TotalReembursement += service.CanSumReembursement ? service.Reembursement : decimal.Zero;

                if (service.ShippingCostSelectable)
                    Total.TotalAmount += service.Selected ? service.ShippingCost : decimal.Zero;
            }

            Total.TotalPayment = Total.TotalAmount + Total.TotalReembursement;
        }

        /// <summary>
        /// Clears the cached list, totals and fiscal id so that stale data is not shown for a
        /// changed execution. The null checks cover notifications that arrive before
        /// InitializeAsync.
        /// </summary>
        private Task OnCurrentExecutionUpdatedAsync(NotificationExecutionUpdatedMessage msg)
        {
            Amounts?.Clear();
            Total?.Clear();
            Identification?.Clear();

            return Task.FromResult(true);
        }

        #endregion
    }
}
