/*
 * Checks the assignment-type factory and the service barcode rules. One test reads the factory's
 * private static table by reflection and looks every key up twice; the others feed fixed scan
 * codes to ServiceBarcodeLogic and BarcodeManagerSelector. Each test first waits for the shared
 * test environment to be initialized.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Business.Logic.Assignment;
using PelviDor.Mobile.Business.Logic.Common;
using PelviDor.Mobile.Business.Logic.Operation;
using Xunit;

namespace Business.Tests
{
    public class AssignmentTypeTests : IAsyncLifetime
    {
        public Task InitializeAsync() => TestEnvironment.EnsureInitializedAsync();

        public Task DisposeAsync() => Task.CompletedTask;

        /// <summary>
        /// Reads the keys of the private static _assignmentTypes dictionary, so the test covers
        /// every kind the factory knows without listing them; if that field is renamed or stops
        /// being static, GetField returns null and GetValue throws.
        /// </summary>
        private static ServiceAssignmentTypeEnum[] FactoryKeys() =>
            ((System.Collections.IDictionary) typeof(AssignmentTypeFactory)
                .GetField("_assignmentTypes", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null))
            .Keys.Cast<ServiceAssignmentTypeEnum>().ToArray();

        [Fact]
        public void EveryAssignmentTypeIsFoundAgainUnderTheKindItReports()
        {
            // A stored assignment keeps the kind its class reports; the factory must give the same
            // class back for it, with the service kinds of that assignment.
            foreach (var key in FactoryKeys())
            {
                var assignmentType = AssignmentTypeFactory.GetAssignmetType(key);
                // The second lookup uses the kind the instance reports, which need not equal key;
                // only the classes are compared.
                var again = AssignmentTypeFactory.GetAssignmetType(assignmentType.AssignmentType);
                Assert.Equal(assignmentType.GetType(), again.GetType());
                // The cast throws if a factory class does not derive from AssignmentTypeBase,
                // which fails the test as well.
                Assert.NotEmpty(((AssignmentTypeBase) assignmentType).GetAssociatedServiceTypes());
            }
        }

        [Fact]
        public void BarcodeRulesFollowTheServiceKindOfTheAssignment()
        {
            var logic = ServiceBarcodeLogic.Instance;
            const string twelve = "001011234567";
            const string nineteen = "D0010200101X1234567";

            // The twelve-character code is refused for delivery assignments but accepted for
            // picking ones, while the nineteen-character code passes for delivery.
            Assert.False(logic.Validate(twelve, ServiceAssignmentTypeEnum.AutoAssignDelivery));
            Assert.True(logic.Validate(nineteen, ServiceAssignmentTypeEnum.AutoAssignDelivery));
            Assert.True(logic.Validate(twelve, ServiceAssignmentTypeEnum.AutoAssignPicking));
            // The expected length works out to 16 - 3 = 13 characters.
            Assert.Equal("0010100001234567".Length - 3, logic.GetServiceNumber(twelve).Length);
            Assert.Equal("00102", logic.GetDestinationFranchise(nineteen));
            Assert.Equal("00101", logic.GetSourceFranchise(nineteen));
        }

        [Fact]
        public void AScannedServiceCodeIsReadAfterAFranchiseAndUserType()
        {
            // The franchise and user-type codes are given before the scanned code; the result must
            // be exactly what the barcode logic takes from the nineteen-character code.
            var read = new BarcodeManagerSelector().ProcessBarcode(new List<string> { "FU", "S19" }, "D0010200101X1234567");

            Assert.Equal(ServiceBarcodeLogic.Instance.GetBarcode19Valuesfrom7To19("D0010200101X1234567"), read);
            Assert.NotEmpty(read);
        }
    }
}
