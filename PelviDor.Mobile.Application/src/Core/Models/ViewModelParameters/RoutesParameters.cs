/*
 * Carries a route management type. When unset it holds the enum's zero value.
 */
using PelviDor.Mobile.Business.Entities.Operation.Routes;

namespace PelviDor.Mobile.Application.Core.Models.ViewModelParameters
{
    public class RoutesParameters
    {
        public RouteTypeEnum ManagementType { get; set; }
    }
}
