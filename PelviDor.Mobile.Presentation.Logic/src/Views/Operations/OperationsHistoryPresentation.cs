/*
 * Builds the data for an operations history screen. InitializeAsync fills Subsets with one entry
 * per view enum value. GetOperationsAsync loads the operations of a chosen subset and can keep
 * only those with a service amount, adding amount text to them. It then returns them grouped as
 * Today, Yesterday and one group per earlier date, newest first. HasDetailsAsync and
 * GetDetailsAsync look up uploaded files by the service number held in AuxId, while
 * GetIsSelectable marks which list items can be opened.
 */
using PelviDor.Mobile.Business.Entities.Sync;
using PelviDor.Mobile.Business.Logic.Common;
using PelviDor.Mobile.Business.Logic.MobileOperations;
using PelviDor.Mobile.Business.Logic.Operation;
using PelviDor.Mobile.Business.Logic.Sync;
using PelviDor.Mobile.Libraries.Logging;
using PelviDor.Mobile.Libraries.Utilities;
using PelviDor.Mobile.Presentation.Logic.Common;
using JalvaNex.Libraries.Utilities.Extensions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace PelviDor.Mobile.Presentation.Logic.Views.Operations
{
    public class OperationsHistoryPresentation : PresentationBase
    {
        /// <summary>
        /// Stays null until InitializeAsync has run, so callers must initialize before reading it.
        /// </summary>
        public IList<SubsetPresentation> Subsets { get; set; }

        public OperationsHistoryPresentation(string context) : base(context)
        {
        }

        public override async Task InitializeAsync()
        {
            try
            {
                await base.InitializeAsync();

                // A new list is built on every call, so initializing twice does not duplicate
                // subsets.
                Subsets = new List<SubsetPresentation>();
                // One subset is created per enum value (an alias is no value of its own), in
                // declaration order, with its title taken from the value's string.
                foreach (OperationTypesViewEnum item in Enum.GetValues(typeof(OperationTypesViewEnum)).Cast<OperationTypesViewEnum>().Distinct().ToList())
                {
                    Subsets.Add(new SubsetPresentation() { Key = item, Title = item.GetStringVal() });
                }

            }
            catch (Exception ex)
            {
                // The failure is logged and then rethrown, so the caller still sees the exception.
                await PelviDor.Mobile.Libraries.Logging.LoggingManager.Instance.ErrorAsync(ex, "OperationsHistoryPresentation.Initialize");
                throw;
            }
        }

        public async Task<ObservableCollection<OperationTypeGroupItem>> GetOperationsAsync(SubsetPresentation subset, List<OperationTypeEnum> operationsTypes = null, bool showOnlyOperationsWiAmounts = false)
        {
            // A missing subset returns an empty collection without touching the operations list.
            if (subset == null)
            {
                return new ObservableCollection<OperationTypeGroupItem>();
            }

            List<Business.Entities.Sync.MobileOperation> operations = new List<Business.Entities.Sync.MobileOperation>();

            // A key with no case here leaves the list empty, and the result is an empty
            // collection.
            switch (subset.Key)
            {
                case OperationTypesViewEnum.PendingOperations:
                    // Pending operations are fetched by state rather than type, and AS400
                    // operations are removed from them.
                    operations.AddRange((await Business.Logic.Sync.MobileOperationsList.Instance.GetViewableOperationsAsync(OperationStateEnum.Pending))
                            .Where(m => m.OperationType != OperationTypeEnum.AS400));
                    break;
                case OperationTypesViewEnum.FinishedDeliveries:
                    operations = await Business.Logic.Sync.MobileOperationsList.Instance.GetViewableOperationsAsync(OperationTypeEnum.ServiceDelivery);
                    break;
                case OperationTypesViewEnum.FinishedPickings:
                    operations = await Business.Logic.Sync.MobileOperationsList.Instance.GetViewableOperationsAsync(OperationTypeEnum.ServicePicking);
                    break;
                case OperationTypesViewEnum.ManualSelection:
                    // With no type list, manual selection defaults to deliveries plus exceptions.
                    // An empty list gives no operations at all.
                    if (operationsTypes == null)
                    {
                        operations = await Business.Logic.Sync.MobileOperationsList.Instance.GetViewableOperationsAsync(OperationTypeEnum.ServiceDelivery);
                        operations.AddRange(await Business.Logic.Sync.MobileOperationsList.Instance.GetViewableOperationsAsync(OperationTypeEnum.ServiceException));
                    }
                    else
                    {
                        operations = new List<MobileOperation>();
                        foreach (OperationTypeEnum item in operationsTypes)
                        {
                            operations.AddRange(await Business.Logic.Sync.MobileOperationsList.Instance.GetViewableOperationsAsync(item));
                        }
                    }
                    break;
            }
            // Sorting newest first here sets the order of the groups and of the items inside each
            // group.
            operations = operations.OrderByDescending(op => op.OperationTime).ToList();

            if (showOnlyOperationsWiAmounts && operations != null)
            {
                AllServices allServices = await AllServices.Instance;
                List<MobileOperation> serviceOperations = new List<MobileOperation>();
                foreach (MobileOperation operation in operations)
                {
                    allServices.GetService(operation.Detail);
                    // Only operations with an amount above zero are kept. Zero or negative amounts
                    // drop the operation from the result.
                    if (operation.GetServiceAmount() > decimal.Zero)
                    {
                        // Formats to two decimals in the current culture, so 3.5 becomes "3.50"
                        // where the decimal separator is a dot.
                        string shippingCost = string.Format("{0:0.00}", operation.GetServiceShippingCost());
                        // The localized label is a format string whose placeholder receives the
                        // shipping cost text.
                        string prePayment = string.Format(this.TextSource.GetText("Label_Item_OperationsHistoryAmount"), shippingCost);
                        string prePaymentFee = string.Format("{0:0.00}", operation.GetServiceReembursement());
                        StringBuilder information = new StringBuilder();
                        // Only the two finished subsets rewrite Information. The other subsets
                        // keep whatever Information the operation already had. AppendLine leaves a
                        // trailing line break after the second line.
                        if (subset.Key == OperationTypesViewEnum.FinishedDeliveries)
                        {
                            string prePaymentRefund = string.Format(this.TextSource.GetText("Label_Item_OperationsHistoryPrePaymentRefund"), prePaymentFee);
                            information.AppendLine(prePayment);
                            information.AppendLine(prePaymentRefund);
                            operation.Information = information.ToString();
                        }
                        else if (subset.Key == OperationTypesViewEnum.FinishedPickings)
                        {
                            string fullPricePrePayment = string.Format(this.TextSource.GetText("Label_Item_OperationsHistoryPrePayment"), prePaymentFee);
                            information.AppendLine(prePayment);
                            information.AppendLine(fullPricePrePayment);
                            operation.Information = information.ToString();
                        }
                        serviceOperations.Add(operation);
                    }
                }
                operations = serviceOperations;
            }

            var treeOperations = new ObservableCollection<OperationTypeGroupItem>();

            DateTime currentTime = DateTime.Now.GetCurrentDateTime();
            // All of today's operations share one constant key, so this yields at most one group,
            // and none when there are no operations today.
            var todayOperations = operations.Where(m => m.OperationTime.Date == currentTime.Date)
                .GroupBy(m => TextSource.GetText("Label_Item_Group_Date_Today"))
                .Select(g => new OperationTypeGroupItem(g.Key, g.Key, CreateOperationsPresentationList(g.ToList())));

            treeOperations.SafeAddRange(todayOperations);

            // Yesterday is the calendar day before currentTime, compared by date only, so times of
            // day play no part.
            var yesterdayOperations = operations.Where(m => m.OperationTime.Date == currentTime.AddDays(-1).Date)
                .GroupBy(m => TextSource.GetText("Label_Item_Group_Date_Yesterday"))
                .Select(g => new OperationTypeGroupItem(g.Key, g.Key, CreateOperationsPresentationList(g.ToList())));

            treeOperations.SafeAddRange(yesterdayOperations);

            // Every other date, including any date after today, gets its own group after
            // Yesterday. The title shows the weekday, a two-digit day and the short month name in
            // the current culture. GroupBy keeps first-seen order, so these groups follow the
            // newest-first sort.
            var otherOperations = operations.ToList()
                .Where(op => op.OperationTime.Date != currentTime.Date && op.OperationTime.Date != currentTime.AddDays(-1).Date)
                .GroupBy(m => m.OperationTime.Date)
                .Select(g => new OperationTypeGroupItem(g.Key.ToString("dddd dd MMM"), g.Key.ToString("dddd dd MMM"), CreateOperationsPresentationList(g.ToList())));

            treeOperations.SafeAddRange(otherOperations);

            return treeOperations;
        }

        /// <summary>
        /// Maps each operation to a list item in the same order. FomattedTime uses the 24-hour
        /// clock, so 2:05 PM shows as "14:05".
        /// </summary>
        private List<OperationPresentation> CreateOperationsPresentationList(List<Business.Entities.Sync.MobileOperation> mobileOperations)
        {
            return mobileOperations
                   .Select(op => new OperationPresentation()
                   {
                       IsSelectable = GetIsSelectable(op),
                       Type = op.OperationType,
                       OperationId = op.ID,
                       AuxID = op.AuxId,
                       Description = op.Description,
                       Time = op.OperationTime,
                       FomattedTime = op.OperationTime.ToString("HH:mm"),
                       Detail = op.Detail,
                       Information = op.Information,
                       ImageIndex = op.ImageIndex
                   })
                   .ToList();
        }

        /// <summary>
        /// True when at least one uploaded file is registered under the service number held in
        /// AuxID.
        /// </summary>
        public async Task<bool> HasDetailsAsync(OperationPresentation operation)
        {
            return (await FileUploadList.Instance).GetServiceFiles(operation.AuxID).Count > 0;
        }

        public async Task<OperationDetailsPresentation> GetDetailsAsync(Guid operationID)
        {
            // Returns null when no operation has this id.
            MobileOperation operation = await MobileOperationsList.Instance.GetOperationAsync(operationID);
            if (operation != null)
            {
                string serviceNumber = operation.AuxId;

                List<FileUpload> files = (await FileUploadList.Instance).GetServiceFiles(serviceNumber);
                // Files whose type is neither Signature nor Image are left out of the details.
                IEnumerable<FileUpload> signaturesFilesUpload = files.Where(fu => fu.FileUploadType == FileUploadTypeEnum.Signature);
                IEnumerable<FileUpload> photosFilesUpload = files.Where(fu => fu.FileUploadType == FileUploadTypeEnum.Image);

                OperationDetailsPresentation operationDetails = new OperationDetailsPresentation
                {
                    Photos = new List<string>()
                };
                // Files of the requested operation are listed first, followed by those of other
                // operations with the same service number.
                operationDetails.Photos.SafeAddRange(photosFilesUpload.Where(f => f.OperationId == operationID).Select(f => f.FileName));
                operationDetails.Photos.SafeAddRange(photosFilesUpload.Where(f => f.OperationId != operationID).Select(f => f.FileName));

                operationDetails.Signatures = new List<string>();
                operationDetails.Signatures.SafeAddRange(signaturesFilesUpload.Where(f => f.OperationId == operationID).Select(s => s.FileName));
                operationDetails.Signatures.SafeAddRange(signaturesFilesUpload.Where(f => f.OperationId != operationID).Select(s => s.FileName));

                operationDetails.ServiceNumber = serviceNumber;
                operationDetails.OperationDescription = operation.Description;
                return operationDetails;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Delegates to ServiceImages with the flag set to false. The returned stream is passed
        /// straight back to the caller.
        /// </summary>
        public Task<Stream> GetImageAsync(string relativePath)
        {
            return ServiceImages.GetImageAsync(relativePath, false);
        }

        /// <summary>
        /// An operation is selectable only when both its AuxId and its type pass the checks below.
        /// </summary>
        private bool GetIsSelectable(MobileOperation operation)
        {
            // AuxId must be exactly 13 ASCII letters or digits. The four groups of 5, 3, 3 and 2
            // only split the value and are not read. A null AuxId makes Regex.IsMatch throw.
            if (!Regex.IsMatch(operation.AuxId, @"^([0-9a-zA-Z]{5})([0-9a-zA-Z]{3})([0-9a-zA-Z]{3})([0-9a-zA-Z]{2})$"))
            {
                return false;
            }

            // Only these five operation types can be selected. Any other type returns false even
            // when AuxId matches.
            if (operation.OperationType != OperationTypeEnum.ServicePicking &&
                operation.OperationType != OperationTypeEnum.ServiceDelivery &&
                operation.OperationType != OperationTypeEnum.ServiceExpedition &&
                operation.OperationType != OperationTypeEnum.ServiceException &&
                operation.OperationType != OperationTypeEnum.InternationalTracking)
            {
                return false;
            }

            return true;
        }
    }

    public class OperationTypeGroupItem : GroupItem<OperationPresentation>
    {
        public OperationTypeGroupItem(string id, string title, int order = 0, string icon = "") : base(id, title, order, true, icon)
        {
        }

        /// <summary>
        /// Chains to the first constructor, then adds the given items as children in their given
        /// order.
        /// </summary>
        public OperationTypeGroupItem(string id, string title, IEnumerable<OperationPresentation> collection, int order = 0, string icon = "") : this(id, title, order, icon)
        {
            this.ChildrenAsObservable.SafeAddRange(collection);
        }

        /// <summary>
        /// Keeps the children whose Detail starts with the filter, using the culture-sensitive and
        /// case-sensitive StartsWith. An empty filter keeps every child.
        /// </summary>
        public void ApplyFilter(string filter)
        {
            var filteredChildren = this.ChildrenAsObservable.Where(a => a.Detail.StartsWith(filter)).ToList();
            this.Children = filteredChildren;
        }
    }

    /// <summary>
    /// Pairs a view enum value with the title shown for it. GetOperationsAsync reads Key to choose
    /// which operations to load.
    /// </summary>
    public class SubsetPresentation
    {
        public OperationTypesViewEnum Key { get; set; }
        public string Title { get; set; }
    }
}
