/*
 * Provides the About entry of the drawer. The provider creates it by reflection, keyed by the
 * NoProfile parameter name, and it shows a fixed localized title in the Base category.
 */
using PelviDor.Mobile.Business.Entities.UserManagement;
using PelviDor.Mobile.Business.Entities.UserManagement.Profile;
using System.Threading.Tasks;

namespace PelviDor.Mobile.Business.Logic.UserManagement.MenuOptions.Items
{
    [ProfileParameterMenuOption(ProfileParameterEnum.NoProfile)]
    public class ProfileAboutMenuOption : ProfileMenuOptionBase
    {
        public override ProfileParameterCategoryEnum Category => ProfileParameterCategoryEnum.Base;

        /// <summary>
        /// This is the lowest Order value among these options, so it sorts ahead of every delivery
        /// entry.
        /// </summary>
        public override int Order => 1;

        public ProfileAboutMenuOption(string parameter) : base(parameter) { }

        public override Task UpdateAsync()
        {
            Text = TextSource.GetText("MainMenuItemPresentation_About_Title");
            return Task.FromResult(true);
        }
    }
}
