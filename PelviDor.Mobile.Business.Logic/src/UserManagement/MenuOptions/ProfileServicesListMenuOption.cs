/*
 * Drawer entry built from a service list definition instead of an attribute. The provider creates
 * one per definition at login, keyed by the definition's AllowListProfileParameter, and
 * UpdateAsync fills its counter with the number of services in that list.
 */
using JalvaNex.Libraries.Utilities.Extensions;
using PelviDor.Mobile.Business.Entities.Operation.ServiceLists;
using PelviDor.Mobile.Business.Entities.UserManagement.Profile;
using PelviDor.Mobile.Business.Logic.UserManagement.MenuOptions.Items;
using System;
using System.Threading.Tasks;

namespace PelviDor.Mobile.Business.Logic.UserManagement.MenuOptions
{
    public class ProfileServicesListMenuOption : ProfileMenuOptionBase
    {
        public override ProfileParameterCategoryEnum Category { get; }
        public override int Order { get; }
        public ServiceListDefinition ServiceListDefinition { get; }

        public ProfileServicesListMenuOption(ServiceListDefinition serviceListDefinition) : base(serviceListDefinition.AllowListProfileParameter)
        {
            ServiceListDefinition = serviceListDefinition ?? throw new ArgumentNullException(nameof(serviceListDefinition));
            // Category, order, icon and title all come from the definition, so two lists in the
            // same drawer group can share an Order value.
            Category = ServiceListDefinition.DrawerGroup.Parse2Enum<ProfileParameterCategoryEnum>(true);
            Order = ServiceListDefinition.DrawerGroupOrder;
            ImageId = ServiceListDefinition.DrawerIcon;
            Text = ServiceListDefinition.DrawerTitle;
        }

        public override async Task UpdateAsync()
        {
            // Awaits the shared services instance before counting this definition's services.
            var serviceList = await PelviDor.Mobile.Business.Logic.Operation.AllServices.Instance;
            var services = serviceList.GetServices(ServiceListDefinition);
            Counter = services.SafeCount();
        }
    }
}
