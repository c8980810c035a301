/*
 * Delivery-category entry for arrival from a point corner, keyed by the
 * ArrivalFromPointCornerDelivery parameter. The provider shows it only when a matching profile
 * parameter converts to true, and UpdateAsync just sets its localized title.
 */
using PelviDor.Mobile.Business.Entities.UserManagement;
using PelviDor.Mobile.Business.Entities.UserManagement.Profile;
using System.Threading.Tasks;

namespace PelviDor.Mobile.Business.Logic.UserManagement.MenuOptions.Items
{
    [ProfileParameterMenuOption(ProfileParameterEnum.ArrivalFromPointCornerDelivery)]
    public class ProfileAllowArrivalFromPointCornerDeliveriesMenuOption : ProfileMenuOptionBase
    {
        public override ProfileParameterCategoryEnum Category => ProfileParameterCategoryEnum.Deliveries;

        /// <summary>
        /// Shares Order 12 with the manifest option, so their relative position follows the
        /// provider's group enumeration.
        /// </summary>
        public override int Order => 12;

        public ProfileAllowArrivalFromPointCornerDeliveriesMenuOption(string parameter) : base(parameter)
        { }

        public override Task UpdateAsync()
        {
            Text = TextSource.GetText("MainMenuItemPresentation_ArrivalFromPointCornerDestination_Title");
            return Task.FromResult(true);
        }
    }
}
