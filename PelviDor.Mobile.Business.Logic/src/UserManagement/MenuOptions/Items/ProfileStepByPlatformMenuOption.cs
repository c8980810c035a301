/*
 * Menu option for the ZPlatformStepOverCollector profile parameter under DestinationFranchise;
 * UpdateAsync only sets the title text.
 */
using PelviDor.Mobile.Business.Entities;
using PelviDor.Mobile.Business.Entities.UserManagement;
using PelviDor.Mobile.Business.Entities.UserManagement.Profile;
using System.Threading.Tasks;

namespace PelviDor.Mobile.Business.Logic.UserManagement.MenuOptions.Items
{
    [ProfileParameterMenuOption(ProfileParameterEnum.ZPlatformStepOverCollector)]
    public class ProfileStepByPlatformMenuOption : ProfileMenuOptionBase
    {
        public override ProfileParameterCategoryEnum Category { get; } = ProfileParameterCategoryEnum.DestinationFranchise;

        /// <summary>
        /// 1 is the lowest Order in DestinationFranchise, ahead of the review option at 2.
        /// </summary>
        public override int Order { get; } = 1;

        public ProfileStepByPlatformMenuOption(string parameter)
            : base(parameter)
        {
        }

        public override Task UpdateAsync()
        {
            Text = this.TextSource.GetText("MainMenuItemPresentation_PassThroughPlatform_Title");

            // Already-completed task; no count is computed, so the badge stays hidden.
            return Task.FromResult(true);
        }
    }
}
