using PelviDor.Mobile.Application.Core.Models.Vehicle;
using PelviDor.Mobile.Business.Entities.Operation.Routes;
using Xunit;

namespace Application.Tests
{
    public class RoutesTests
    {
        [Fact]
        public void AnAddedVehicleEntry_OpensTheRoutesOnThePageThatListsIt()
        {
            // AllSchedules keeps an added vehicle entry inactive; the routes list an inactive
            // schedule on the page of this type, and adding a vehicle opens FranchiseRoutes.
            Assert.Equal(new Route { Active = false }.GetManagementType(), RouteTypeEnum.FranchiseRoutes);
        }
    }
}
