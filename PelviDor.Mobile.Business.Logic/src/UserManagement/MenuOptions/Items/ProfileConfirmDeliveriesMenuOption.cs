/*
 * Entry keyed by ConfirmDeliveries in the Deliveries category. Order 11 places it after the
 * point-corner deposit entry and before the two entries at 12.
 */
using PelviDor.Mobile.Business.Entities.UserManagement;
using PelviDor.Mobile.Business.Entities.UserManagement.Profile;
using System.Threading.Tasks;

namespace PelviDor.Mobile.Business.Logic.UserManagement.MenuOptions.Items
{
    [ProfileParameterMenuOption(ProfileParameterEnum.ConfirmDeliveries)]
    public class ProfileConfirmDeliveriesMenuOption : ProfileMenuOptionBase
    {
        public override ProfileParameterCategoryEnum Category => ProfileParameterCategoryEnum.Deliveries;

        public override int Order => 11;

        public ProfileConfirmDeliveriesMenuOption(string parameter) : base(parameter) { }
        
        /// <summary>
        /// No counter or image is set here, only the localized title.
        /// </summary>
        public override Task UpdateAsync()
        {
            Text = TextSource.GetText("MainMenuItemPresentation_ConfirmDeliveries_Title");
            return Task.FromResult(true);
        }
    }
}
