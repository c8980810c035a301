/*
 * Menu option for the ZPlatformLDMVehicleExitCollector profile parameter in DestinationFranchise;
 * UpdateAsync only resolves its localized title.
 */
using PelviDor.Mobile.Business.Entities.UserManagement;
using PelviDor.Mobile.Business.Entities.UserManagement.Profile;
using System.Threading.Tasks;

namespace PelviDor.Mobile.Business.Logic.UserManagement.MenuOptions.Items
{
    [ProfileParameterMenuOption(ProfileParameterEnum.ZPlatformLDMVehicleExitCollector)]
    public class ProfileVehicleExitFromPlatformMenuOption : ProfileMenuOptionBase
    {
        public override ProfileParameterCategoryEnum Category { get; } = ProfileParameterCategoryEnum.DestinationFranchise;

        /// <summary>
        /// 6 is the highest Order in DestinationFranchise, one above vehicle entry at 5.
        /// </summary>
        public override int Order { get; } = 6;

        public ProfileVehicleExitFromPlatformMenuOption(string parameter)
            : base(parameter)
        {
        }

        public override Task UpdateAsync()
        {
            Text = this.TextSource.GetText("MainMenuItemPresentation_VehicleExitFromPlatforms_Title");

            // Returns a finished task; Counter is never set, so IsCounterVisible stays false.
            return Task.FromResult(true);
        }
    }
}
