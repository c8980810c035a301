/*
 * Checks the order and grouping strategies ServicesOrderFactory returns for Manual, ByDate and
 * ByAddress, and the overdue rule for incidents. Tests write the AssignedServicesOrder setting
 * into the shared TestEnvironment.Configuration before asking for the manual strategy, and that
 * value stays for later tests. Presentations are TestDouble instances that only answer Parent with
 * their service.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using PelviDor.Mobile.Business.Entities.Configuration;
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Business.Logic.Configuration.ConfigurationTypes;
using PelviDor.Mobile.Business.Logic.Operation;
using PelviDor.Mobile.Business.Logic.Operation.Services.Order;
using PelviDor.Mobile.Busines.Entities.Operation;
using PelviDor.Mobile.Libraries.Interfaces.Common;
using PelviDor.Mobile.Libraries.Interfaces.Configuration;
using Xunit;

namespace Business.Tests
{
    public class ServicesOrderTests : IAsyncLifetime
    {
        public Task InitializeAsync() => TestEnvironment.EnsureInitializedAsync();

        public Task DisposeAsync() => Task.CompletedTask;

        /// <summary>
        /// Order -1 marks a newly assigned service in these tests; TimeLimit is written in
        /// ServiceEntity.TimeLimitFormat or left empty, and both state fields get the same state.
        /// </summary>
        private static ServiceEntity Service(string number, int order = 0, string street = "", DateTime? limit = null, ServiceStateTypeEnum state = ServiceStateTypeEnum.ToBeDelivered) =>
            new ServiceEntity
            {
                Number = number, Order = order, CustomerAddressStreet = street, ServiceType = ServiceTypeEnum.Delivery,
                TimeLimit = limit?.ToString(ServiceEntity.TimeLimitFormat) ?? "", UpToDateState = state, CurrentState = state
            };

        private static Task<IServicePresentation> Present(ServiceEntity service) =>
            Task.FromResult(TestDouble<IServicePresentation>.Create(d => d.Answer(nameof(IServicePresentation.Parent), a => service)));

        /// <summary>
        /// Maps a group's children back to their service numbers, in the group's order.
        /// </summary>
        private static IEnumerable<string> Numbers(ServicesGroup group) => group.ChildrenAsObservable.Select(s => s.Parent.Number);

        [Theory]
        [InlineData(nameof(AssignedServicesOrderEnum.BeginingByAssignationOrder), "N1,N2,A,B")]
        [InlineData(nameof(AssignedServicesOrderEnum.EndByInvertedAssignationOrder), "A,B,N2,N1")]
        public async Task ManualOrderPlacesTheNewlyAssignedServicesAsTheSettingSays(string setting, string expected)
        {
            // The two cases set the two orderings named by the InlineData attributes above.
            TestEnvironment.Configuration[ConfigurationTypeEnum.AssignedServicesOrder] = setting;
            var services = new[] { Service("A", 1), Service("B", 2), Service("N1", -1), Service("N2", -1) };

            var manual = await ServicesOrderFactory.GetServicesOrderAsync(ServicesOrderEnum.Manual);
            // The update step runs before ordering, as in the other manual-order test.
            await manual.UpdateServicesOrderAsync(services);
            var ordered = await manual.OrderServicesAsync(services);

            // With BeginingByAssignationOrder, N1 and N2 come first as given, then A and B by
            // Order 1 and 2; with EndByInvertedAssignationOrder, A and B come first and the new
            // ones follow reversed, N2 then N1.
            Assert.Equal(expected, string.Join(",", ordered.Select(s => s.Number)));
        }

        [Fact]
        public async Task OnANewInstallTheSettingsDefaultIsAnOptionAndKeepsTheNewServicesAsGiven()
        {
            // Built directly with TestDouble configuration and parameters, so InitializeAsync
            // leaves the setting at its default, which must be one of its Options keys.
            var setting = new ConfigurationAssignedServicesOrder(ConfigurationTypeEnum.AssignedServicesOrder, TestDouble<IGeneralConfiguration>.Create(), TestDouble<IParametersManager>.Create());
            await setting.InitializeAsync();
            Assert.Contains(setting.Value, setting.Options.Keys);
            TestEnvironment.Configuration[ConfigurationTypeEnum.AssignedServicesOrder] = setting.Value;
            var services = new[] { Service("C", -1), Service("A", -1), Service("B", -1) };

            var manual = await ServicesOrderFactory.GetServicesOrderAsync(ServicesOrderEnum.Manual);
            await manual.UpdateServicesOrderAsync(services);

            // Under the default, three new services keep the order given, C,A,B, and are not
            // sorted by number.
            Assert.Equal("C,A,B", string.Join(",", (await manual.OrderServicesAsync(services)).Select(s => s.Number)));
        }

        [Fact]
        public async Task ByDateGroupsYesterdayTodayAndTomorrowWithIncidentsFirst()
        {
            var now = DateTime.Now;
            // Limits relative to today: yesterday 9:00, today 8:00 and 18:00, tomorrow 9:00, plus
            // an incident due today at 10:00.
            var services = new[]
            {
                Service("T2", limit: now.Date.AddHours(18)), Service("M1", limit: now.Date.AddDays(1).AddHours(9)),
                Service("Y1", limit: now.Date.AddDays(-1).AddHours(9)), Service("T1", limit: now.Date.AddHours(8)),
                Service("I1", limit: now.Date.AddHours(10), state: ServiceStateTypeEnum.Incident)
            };

            var byDate = await ServicesOrderFactory.GetServicesOrderAsync(ServicesOrderEnum.ByDate);
            // IncidentsFirst puts the incidents group before the date groups, so I1 leaves today's
            // group, T1 at 8:00 sorts before T2 at 18:00, and only today's group is expanded.
            var groups = (await byDate.GroupAndOrderServicesAsync(services, Present, new AssignIncidentGroupInfo { Id = AssignIncidentGroupTypeEnum.IncidentsFirst })).ToList();

            Assert.Equal(new[] { "Label_Item_Group_Incidents", "Label_Item_Group_Date_Yesterday", "Label_Item_Group_Date_Today", "Label_Item_Group_Date_Tomorrow" }, groups.Select(g => g.Title));
            Assert.Equal(new[] { "T1", "T2" }, Numbers(groups[2]));
            Assert.Equal(new[] { "I1" }, Numbers(groups[0]));
            Assert.True(groups[2].IsExpanded && !groups[1].IsExpanded);
        }

        [Fact]
        public void AnIncidentWithATimeOnlyLimitIsLateTheDayAfterItWasCreatedAlsoInTheNextMonth()
        {
            // The 1901 year carries only the time of day; created on the last day of one month and
            // checked at noon on the first day of the next, the incident assigned to the logged
            // courier must count as overdue.
            var service = Service("I1", limit: new DateTime(1901, 1, 1, 10, 0, 0), state: ServiceStateTypeEnum.Incident);
            service.AssignedMessengerID = TestEnvironment.LoggedUser.User.UserID;
            service.CreatedOn = new DateTime(2026, 1, 31, 8, 0, 0);

            Assert.True(service.IsOverdue(new DateTime(2026, 2, 1, 12, 0, 0)));
        }

        [Fact]
        public async Task ByAddressGroupsByStreetInAlphabeticalOrder()
        {
            // Two of the three services share a street, giving two groups in alphabetical order,
            // the second holding 1 and 3 in input order.
            var services = new[] { Service("1", street: "Calle Mayor"), Service("2", street: "Avenida del Puerto"), Service("3", street: "Calle Mayor") };

            var byAddress = await ServicesOrderFactory.GetServicesOrderAsync(ServicesOrderEnum.ByAddress);
            var groups = (await byAddress.GroupAndOrderServicesAsync(services, Present, new AssignIncidentGroupInfo())).ToList();

            Assert.Equal(new[] { "Avenida del Puerto", "Calle Mayor" }, groups.Select(g => g.Title));
            Assert.Equal(new[] { "1", "3" }, Numbers(groups[1]));
        }
    }
}
