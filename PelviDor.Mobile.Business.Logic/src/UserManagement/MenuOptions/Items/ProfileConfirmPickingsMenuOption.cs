/*
 * Menu option for the ZPlatformConfirmation profile parameter in the Pickings category; refreshing
 * it only looks up its title.
 */
using PelviDor.Mobile.Business.Entities.UserManagement;
using PelviDor.Mobile.Business.Entities.UserManagement.Profile;
using System.Threading.Tasks;

namespace PelviDor.Mobile.Business.Logic.UserManagement.MenuOptions.Items
{
    [ProfileParameterMenuOption(ProfileParameterEnum.ZPlatformConfirmation)]
    public class ProfileConfirmPickingsMenuOption : ProfileMenuOptionBase
    {
        public override ProfileParameterCategoryEnum Category { get; } = ProfileParameterCategoryEnum.Pickings;

        /// <summary>
        /// 6 comes after the platform arrival option at 5 and before the point-corner assign option
        /// at 7.
        /// </summary>
        public override int Order { get; } = 6;

        public ProfileConfirmPickingsMenuOption(string parameter)
            : base(parameter)
        {
        }

        public override Task UpdateAsync()
        {
            Text = this.TextSource.GetText("MainMenuItemPresentation_ConfirmPickings_Title");

            // Completes synchronously; Counter is never set here and keeps its default 0.
            return Task.FromResult(true);
        }
    }
}
