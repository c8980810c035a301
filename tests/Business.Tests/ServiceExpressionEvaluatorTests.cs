/*
 * Checks the service expression evaluator as the container provides it, in four areas. It filters
 * services by a text expression. It filters list items by a delivery or a picking expression,
 * chosen by each service's type. It gives an error result for an expression that does not compile.
 * It reads values from a service. xUnit builds a new instance for each test, so InitializeAsync
 * runs before every test: it makes sure the shared environment is initialized and then resolves
 * the evaluator. One helper builds all the services, filling only the fields the expressions read.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross;
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Business.Entities.Operation.ServiceLists;
using PelviDor.Mobile.Business.Logic.Operation.Services.Lists;
using PelviDor.Mobile.Busines.Entities.Operation;
using Xunit;

namespace Business.Tests
{
    public class ServiceExpressionEvaluatorTests : IAsyncLifetime
    {
        private IServiceExpressionEvaluator _evaluator;

        public async Task InitializeAsync()
        {
            await TestEnvironment.EnsureInitializedAsync();
            _evaluator = Mvx.IoCProvider.Resolve<IServiceExpressionEvaluator>();
        }

        public Task DisposeAsync() => Task.CompletedTask;

        /// <summary>
        /// The customer defaults to "Cliente", so a service built without one matches no customer
        /// search.
        /// </summary>
        private static ServiceEntity Service(string number, ServiceTypeEnum type, string messenger, string customer = "Cliente") =>
            new ServiceEntity { Number = number, ServiceType = type, AssignedMessengerID = messenger, CustomerName = customer };

        [Fact]
        public void FilterKeepsTheServicesOfTheLoggedCourier()
        {
            var services = new[] { Service("1", ServiceTypeEnum.Delivery, "00042"), Service("2", ServiceTypeEnum.Delivery, "00077"), Service("3", ServiceTypeEnum.Picking, "00042") };

            // _loggedMessenger stands for the environment's logged courier. Keeping 1 and 3 means
            // that courier is 00042, so service 2, assigned to 00077, drops out.
            var result = _evaluator.Filter("AssignedMessengerID = _loggedMessenger", services);

            Assert.True(result.Successful);
            Assert.Equal(new[] { "1", "3" }, result.Result.Select(s => s.Number));
        }

        [Fact]
        public void ListFiltersApplyTheDeliveryOrThePickingExpressionByServiceType()
        {
            var services = new[] { Service("D1", ServiceTypeEnum.Delivery, "00042", "Alcala"), Service("D2", ServiceTypeEnum.Delivery, "00042", "Bravo"), Service("P1", ServiceTypeEnum.Picking, "00042", "Bravo") }
                .Select(s => TestDouble<IServicePresentation>.Create(d => d.Answer(nameof(IServicePresentation.Parent), a => s))).ToList();
            // D1 passes the delivery expression and D2, whose customer is Bravo, does not. "true"
            // keeps every picking, so P1 stays even though its customer is also Bravo.
            var filters = new SearchFilters { Delivery = "CustomerName = \"Alcala\"", Picking = "true" };

            var result = _evaluator.Filter(filters, services, "");

            Assert.Equal(new[] { "D1", "P1" }, result.Result.Select(s => s.Parent.Number));
        }

        [Fact]
        public void ListFiltersWithoutExpressionsKeepEveryService()
        {
            var services = new[] { Service("D1", ServiceTypeEnum.Delivery, "00042"), Service("P1", ServiceTypeEnum.Picking, "00042") }
                .Select(s => TestDouble<IServicePresentation>.Create(d => d.Answer(nameof(IServicePresentation.Parent), a => s))).ToList();

            // With null filters, both services are kept, even with the search text "Alcala" while
            // each customer is the default "Cliente".
            var result = _evaluator.Filter((SearchFilters)null, services, "Alcala");

            Assert.Equal(new[] { "D1", "P1" }, result.Result.Select(s => s.Parent.Number));
        }

        [Fact]
        public void AnExpressionThatDoesNotCompileGivesAnErrorResult()
        {
            var result = _evaluator.Filter("NoSuchField = 1", new[] { Service("1", ServiceTypeEnum.Delivery, "00042") });

            // An unknown field gives an unsuccessful result instead of an exception reaching the
            // caller.
            Assert.False(result.Successful);
        }

        [Fact]
        public void ValueExpressionsReadTheServiceAndTheListOrder()
        {
            var service = Service("0010100001", ServiceTypeEnum.Delivery, "00042", "Ferreteria Alcala");

            var customer = _evaluator.GetValue("CustomerName", service, ServicesOrderEnum.ByDate);
            // _order reads the list order passed in, not a field of the service, and the result is
            // the enum member's name.
            var order = _evaluator.GetValue("_order", service, ServicesOrderEnum.Manual);

            Assert.Equal(("Ferreteria Alcala", "Manual"), (customer.Result, order.Result));
        }
    }
}
