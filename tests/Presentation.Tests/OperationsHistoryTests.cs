/*
 * Checks that a finishing operation stored in MobileOperationsList appears in the operations
 * history under the finished pickings subset.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Business.Tests;
using PelviDor.Mobile.Business.Entities.Operation.OperationsModels;
using PelviDor.Mobile.Business.Entities.Sync;
using PelviDor.Mobile.Business.Logic.Sync;
using PelviDor.Mobile.Presentation.Logic.Views.Operations;
using Xunit;

namespace Presentation.Tests
{
    public class OperationsHistoryTests
    {
        [Fact]
        public async Task APickUpAsKept_IsListedAmongTheFinishedPickings()
        {
            await TestEnvironment.EnsureInitializedAsync();
            // The group of today's operations is named by its text, whatever another test left registered.
            TestSetup.Reset(new Dictionary<string, string> { ["Label_Item_Group_Date_Today"] = "Hoy" });
            // A pick-up is kept under the operation PickingService finishes it with.
            var operationId = Guid.NewGuid();
            // The operation is stored under a fresh id so that it can be found among whatever
            // earlier tests stored.
            await MobileOperationsList.Instance.AddOperationAsync(OperationTypeEnum.FinishSeviceAndAffectedVolumes, new UploadOperation(new MobileOperationFinalizeServiceModel()), operationId, DateTime.Now, false);

            var history = new OperationsHistoryPresentation("history-tests");
            await history.InitializeAsync();
            // Asks for the groups of the single subset keyed FinishedPickings.
            var groups = await history.GetOperationsAsync(history.Subsets.Single(s => s.Key == OperationTypesViewEnum.FinishedPickings));

            // The operations sit inside each group's children, so the groups are flattened before
            // looking for the id.
            Assert.Contains(groups.SelectMany(g => g.ChildrenAsObservable), o => o.OperationId == operationId);
        }
    }
}
