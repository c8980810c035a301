/*
 * Menu option for the ZPlataformLDMVehicleEntryCollector profile parameter in
 * DestinationFranchise; refreshing it only loads the title.
 */
using PelviDor.Mobile.Business.Entities.UserManagement;
using PelviDor.Mobile.Business.Entities.UserManagement.Profile;
using System.Threading.Tasks;

namespace PelviDor.Mobile.Business.Logic.UserManagement.MenuOptions.Items
{
    [ProfileParameterMenuOption(ProfileParameterEnum.ZPlataformLDMVehicleEntryCollector)]
    public class ProfileVehicleEntryInPlatform : ProfileMenuOptionBase
    {
        public override ProfileParameterCategoryEnum Category { get; } = ProfileParameterCategoryEnum.DestinationFranchise;

        /// <summary>
        /// Shares 5 with ProfileMarkTransitMenuOption in the same category, so the two tie under
        /// Order.
        /// </summary>
        public override int Order { get; } = 5;

        public ProfileVehicleEntryInPlatform(string parameter)
            : base(parameter)
        {
        }

        public override Task UpdateAsync()
        {
            Text = this.TextSource.GetText("MainMenuItemPresentation_VehicleEntryInPlatform_Title");

            // Completes synchronously; Counter keeps its default 0.
            return Task.FromResult(true);
        }
    }
}
