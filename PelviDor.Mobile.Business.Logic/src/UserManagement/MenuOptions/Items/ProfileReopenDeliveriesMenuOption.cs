/*
 * Menu option for the ReopenedPackagesDeliveryCourier profile parameter under Deliveries;
 * refreshing it only sets the title text.
 */
using PelviDor.Mobile.Business.Entities;
using PelviDor.Mobile.Business.Entities.UserManagement;
using PelviDor.Mobile.Business.Entities.UserManagement.Profile;
using System.Threading.Tasks;

namespace PelviDor.Mobile.Business.Logic.UserManagement.MenuOptions.Items
{
    [ProfileParameterMenuOption(ProfileParameterEnum.ReopenedPackagesDeliveryCourier)]
    public class ProfileReopenDeliveriesMenuOption : ProfileMenuOptionBase
    {
        public override ProfileParameterCategoryEnum Category { get; } = ProfileParameterCategoryEnum.Deliveries;

        /// <summary>
        /// 10 follows mark-deliveries at 6 and precedes the point-corner removal option at 11.
        /// </summary>
        public override int Order { get; } = 10;

        public ProfileReopenDeliveriesMenuOption(string parameter)
            : base(parameter)
        {
        }

        public override Task UpdateAsync()
        {
            Text = this.TextSource.GetText("MainMenuItemPresentation_ReopenDeliveries_Title");

            // Completes at once; no count is set, so Counter remains 0.
            return Task.FromResult(true);
        }
    }
}
