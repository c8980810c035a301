/*
 * Checks two presentation models. The formatted reimbursement of an amount uses a text resource
 * chosen by its reimbursement type and is empty for archive services. Marking a return's
 * associated service as picked publishes one message, whose sender is the return.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Presentation.Logic.Views.Amounts;
using PelviDor.Mobile.Presentation.Logic.Views.ReturnPicking;
using Xunit;

namespace Presentation.Tests
{
    public class AmountsAndReturnsTests
    {
        [Fact]
        public void Reembursement_IsShownByItsType_AndNeverForArchives()
        {
            // Supplies the two format texts so the expected strings can be built from the same
            // templates, for example 12.5 becoming 12.50.
            TestSetup.Reset(new Dictionary<string, string>
            {
                { "ServiceAmountsModel_AmountsPresentation_Advance", "Anticipo {0:0.00}" },
                { "ServiceAmountsModel_AmountsPresentation_Reembursement", "Reembolso {0:0.00}" },
            });
            var amount = new AmountsPresentation { ReembursementAbs = 12.5m, ReembursementType = ServiceReimbursementTypeEnum.Advances };

            Assert.Equal(string.Format("Anticipo {0:0.00}", 12.5m), amount.FormattedReembursement);

            amount.ReembursementType = ServiceReimbursementTypeEnum.Cash;
            Assert.Equal(string.Format("Reembolso {0:0.00}", 12.5m), amount.FormattedReembursement);

            // The archive service type overrides the reimbursement type, so the text is empty even
            // though the type is still Cash.
            amount.ServiceType = ServiceTypeEnum.Archive;
            Assert.Equal(string.Empty, amount.FormattedReembursement);
        }

        [Fact]
        public async Task ReturnPicking_MarkedPicked_TellsTheReturnsScreen()
        {
            var notifications = TestSetup.Reset();
            var told = new List<NotificationPickedReturnServiceMessage>();
            // The handler records every message and returns a completed task, so the count below
            // reflects exactly what was published.
            notifications.Subscribe<NotificationPickedReturnServiceMessage>(m => { told.Add(m); return Task.CompletedTask; });
            var returnPicking = new ReturnPickingPresentation { ServiceNumber = "R1", AssociatedServiceNumber = "S1" };

            returnPicking.AssociatedServicePicked = true;
            // Setting the same value a second time publishes nothing more, which is why
            // Assert.Single holds after two assignments.
            returnPicking.AssociatedServicePicked = true;

            var message = Assert.Single(told);
            Assert.Same(returnPicking, message.Sender);
        }
    }
}
