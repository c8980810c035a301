/*
 * Menu option for the PackagesDeliveryCourier profile parameter in the Deliveries category;
 * UpdateAsync only loads its localized title.
 */
using PelviDor.Mobile.Business.Entities;
using PelviDor.Mobile.Business.Entities.UserManagement;
using PelviDor.Mobile.Business.Entities.UserManagement.Profile;
using System.Threading.Tasks;

namespace PelviDor.Mobile.Business.Logic.UserManagement.MenuOptions.Items
{
    [ProfileParameterMenuOption(ProfileParameterEnum.PackagesDeliveryCourier)]
    public class ProfileMarkDeliveriesMenuOption : ProfileMenuOptionBase
    {
        public override ProfileParameterCategoryEnum Category { get; } = ProfileParameterCategoryEnum.Deliveries;

        /// <summary>
        /// 6 falls between the platform pick option at 1 and the reopen option at 10 in Deliveries.
        /// </summary>
        public override int Order { get; } = 6;

        public ProfileMarkDeliveriesMenuOption(string parameter)
            : base(parameter)
        {
        }

        public override Task UpdateAsync()
        {
            Text = this.TextSource.GetText("MainMenuItemPresentation_MarkDeliveries_Title");

            // Completes at once without setting Counter, which keeps the badge hidden at 0.
            return Task.FromResult(true);
        }
    }
}
