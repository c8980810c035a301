/*
 * Delivery-category entry keyed by ReceiveAndAssginDeliveries, spelled as the enum member is. The
 * provider passes that member's name to the constructor as the grouping key.
 */
using PelviDor.Mobile.Business.Entities.UserManagement;
using PelviDor.Mobile.Business.Entities.UserManagement.Profile;
using System.Threading.Tasks;

namespace PelviDor.Mobile.Business.Logic.UserManagement.MenuOptions.Items
{
    [ProfileParameterMenuOption(ProfileParameterEnum.ReceiveAndAssginDeliveries)]
    public class ProfileAllowReceiveAndAssignDeliveriesMenuOption : ProfileMenuOptionBase
    {
        public override ProfileParameterCategoryEnum Category => ProfileParameterCategoryEnum.Deliveries;

        /// <summary>
        /// Falls between arrival from platform (3) and assign deliveries (5).
        /// </summary>
        public override int Order => 4;

        public ProfileAllowReceiveAndAssignDeliveriesMenuOption(string parameter) : base(parameter)
        { }

        /// <summary>
        /// Sets the title only; there is no awaited work.
        /// </summary>
        public override Task UpdateAsync()
        {
            Text = TextSource.GetText("MainMenuItemPresentation_ReceiveAndAssignDeliveries_Title");
            return Task.FromResult(true);
        }
    }
}
