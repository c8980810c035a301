/*
 * Entry keyed by AssignDeliveries in the Deliveries category. It sorts at position 5, and its
 * UpdateAsync only fetches the localized title.
 */
using PelviDor.Mobile.Business.Entities.UserManagement;
using PelviDor.Mobile.Business.Entities.UserManagement.Profile;
using System.Threading.Tasks;

namespace PelviDor.Mobile.Business.Logic.UserManagement.MenuOptions.Items
{
    [ProfileParameterMenuOption(ProfileParameterEnum.AssignDeliveries)]
    public class ProfileAssignDeliveriesMenuOption : ProfileMenuOptionBase
    {
        public override ProfileParameterCategoryEnum Category => ProfileParameterCategoryEnum.Deliveries;

        public override int Order => 5;

        /// <summary>
        /// The provider invokes this constructor by reflection with the enum name
        /// "AssignDeliveries".
        /// </summary>
        public ProfileAssignDeliveriesMenuOption(string parameter) : base(parameter) { }

        public override Task UpdateAsync()
        {
            Text = TextSource.GetText("MainMenuItemPresentation_AssignDeliveries_Title");
            return Task.FromResult(true);
        }
    }
}
