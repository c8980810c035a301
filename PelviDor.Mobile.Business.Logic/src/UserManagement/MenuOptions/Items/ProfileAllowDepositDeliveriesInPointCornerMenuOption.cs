/*
 * Delivery-category entry for depositing deliveries in a point corner, keyed by
 * DepositDeliveryInPointCorner. The provider shows it when that parameter is true and sorts it by
 * Order.
 */
using PelviDor.Mobile.Business.Entities.UserManagement;
using PelviDor.Mobile.Business.Entities.UserManagement.Profile;
using System.Threading.Tasks;

namespace PelviDor.Mobile.Business.Logic.UserManagement.MenuOptions.Items
{
    [ProfileParameterMenuOption(ProfileParameterEnum.DepositDeliveryInPointCorner)]
    public class ProfileAllowDepositDeliveriesInPointCornerMenuOption : ProfileMenuOptionBase
    {
        public override ProfileParameterCategoryEnum Category => ProfileParameterCategoryEnum.Deliveries;

        public override int Order => 10;

        public ProfileAllowDepositDeliveriesInPointCornerMenuOption(string parameter) : base(parameter)
        { }

        /// <summary>
        /// Returns an already completed task; only the title changes and no counter is set.
        /// </summary>
        public override Task UpdateAsync()
        {
            Text = TextSource.GetText("MainMenuItemPresentation_DepositDeliveryInPointCorner_Title");
            return Task.FromResult(true);
        }
    }
}
