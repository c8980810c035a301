/*
 * Menu option for the PackageFranchiseFixCourier profile parameter in the DestinationFranchise
 * category; UpdateAsync only sets the title.
 */
using PelviDor.Mobile.Business.Entities.UserManagement;
using PelviDor.Mobile.Business.Entities.UserManagement.Profile;
using System.Threading.Tasks;

namespace PelviDor.Mobile.Business.Logic.UserManagement.MenuOptions.Items
{
    [ProfileParameterMenuOption(ProfileParameterEnum.PackageFranchiseFixCourier)]
    public class ProfileCorrectDestinationFranchiseMenuOption : ProfileMenuOptionBase
    {
        public override ProfileParameterCategoryEnum Category { get; } = ProfileParameterCategoryEnum.DestinationFranchise;

        /// <summary>
        /// Shares 4 with ProfilePreClassifyInPlatformMenuOption in the same category, so Order
        /// alone does not separate the two.
        /// </summary>
        public override int Order { get; } = 4;

        public ProfileCorrectDestinationFranchiseMenuOption(string parameter)
            : base(parameter)
        {
        }

        public override Task UpdateAsync()
        {
            Text = this.TextSource.GetText("MainMenuItemPresentation_CorrectDestinationFQ_Title");

            // Finished task with no count work, leaving Counter at 0 and the badge hidden.
            return Task.FromResult(true);
        }
    }
}
