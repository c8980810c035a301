/*
 * Menu option for the ZPlataformCardReader profile parameter in the Deliveries category;
 * UpdateAsync only loads its localized title.
 */
using PelviDor.Mobile.Business.Entities;
using PelviDor.Mobile.Business.Entities.UserManagement;
using PelviDor.Mobile.Business.Entities.UserManagement.Profile;
using System.Threading.Tasks;

namespace PelviDor.Mobile.Business.Logic.UserManagement.MenuOptions.Items
{
    [ProfileParameterMenuOption(ProfileParameterEnum.ZPlataformCardReader)]
    public class ProfilePickInPlatformMenuOption : ProfileMenuOptionBase
    {
        public override ProfileParameterCategoryEnum Category { get; } = ProfileParameterCategoryEnum.Deliveries;

        /// <summary>
        /// 1 is the lowest Order among the Deliveries options in these files.
        /// </summary>
        public override int Order { get; } = 1;

        public ProfilePickInPlatformMenuOption(string parameter)
            : base(parameter)
        {
        }

        public override Task UpdateAsync()
        {
            Text = this.TextSource.GetText("MainMenuItemPresentation_PickInPlatform_Title");

            // Completes synchronously; Counter keeps 0, so no badge appears.
            return Task.FromResult(true);
        }
    }
}
