/*
 * Menu option for the ZPlatformReview profile parameter in the DestinationFranchise category;
 * UpdateAsync only looks up its title.
 */
using PelviDor.Mobile.Business.Entities;
using PelviDor.Mobile.Business.Entities.UserManagement;
using PelviDor.Mobile.Business.Entities.UserManagement.Profile;
using System.Threading.Tasks;

namespace PelviDor.Mobile.Business.Logic.UserManagement.MenuOptions.Items
{
    [ProfileParameterMenuOption(ProfileParameterEnum.ZPlatformReview)]
    public class ProfileReviewInPlatformMenuOption : ProfileMenuOptionBase
    {
        public override ProfileParameterCategoryEnum Category { get; } = ProfileParameterCategoryEnum.DestinationFranchise;

        /// <summary>
        /// 2 comes after the pass-through option at 1 and before the two options sharing 4.
        /// </summary>
        public override int Order { get; } = 2;

        public ProfileReviewInPlatformMenuOption(string parameter)
            : base(parameter)
        {
        }

        public override Task UpdateAsync()
        {
            Text = this.TextSource.GetText("MainMenuItemPresentation_ReviewInPlatform_Title");

            // Returns a finished task; Counter is untouched and stays 0.
            return Task.FromResult(true);
        }
    }
}
