/*
 * Menu option for the ZPlatformPreClassification profile parameter under DestinationFranchise;
 * refreshing it only sets the title text.
 */
using PelviDor.Mobile.Business.Entities.UserManagement;
using PelviDor.Mobile.Business.Entities.UserManagement.Profile;
using System.Threading.Tasks;

namespace PelviDor.Mobile.Business.Logic.UserManagement.MenuOptions.Items
{
    [ProfileParameterMenuOption(ProfileParameterEnum.ZPlatformPreClassification)]
    public class ProfilePreClassifyInPlatformMenuOption : ProfileMenuOptionBase
    {
        public override ProfileParameterCategoryEnum Category { get; } = ProfileParameterCategoryEnum.DestinationFranchise;

        /// <summary>
        /// Shares 4 with ProfileCorrectDestinationFranchiseMenuOption in the same category, a tie
        /// under Order alone.
        /// </summary>
        public override int Order { get; } = 4;

        public ProfilePreClassifyInPlatformMenuOption(string parameter)
            : base(parameter)
        {
        }

        public override Task UpdateAsync()
        {
            Text = this.TextSource.GetText("MainMenuItemPresentation_PreClassifyInPlatform_Title");

            // Finished task; no count work is done and Counter stays 0.
            return Task.FromResult(true);
        }
    }
}
