/*
 * Entry keyed by TakeAndAssignDeliveries, whose text resource refers to picking and assigning. It
 * sits in the Deliveries category and sets only its title.
 */
using PelviDor.Mobile.Business.Entities.UserManagement;
using PelviDor.Mobile.Business.Entities.UserManagement.Profile;
using System.Threading.Tasks;

namespace PelviDor.Mobile.Business.Logic.UserManagement.MenuOptions.Items
{
    [ProfileParameterMenuOption(ProfileParameterEnum.TakeAndAssignDeliveries)]
    public class ProfileAllowPickAndAssignDeliveriesMenuOption : ProfileMenuOptionBase
    {
        public override ProfileParameterCategoryEnum Category => ProfileParameterCategoryEnum.Deliveries;

        /// <summary>
        /// Order 2 puts it first among the delivery options declared here, right after the About
        /// entry.
        /// </summary>
        public override int Order => 2;

        public ProfileAllowPickAndAssignDeliveriesMenuOption(string parameter) : base(parameter)
        { }

        public override Task UpdateAsync()
        {
            Text = TextSource.GetText("MainMenuItemPresentation_PickAndAssignDeliveries_Title");
            return Task.FromResult(true);
        }
    }
}
