/*
 * Menu option for the ZPlatformAssignCollector profile parameter, filed under Pickings;
 * UpdateAsync sets only the localized title.
 */
using PelviDor.Mobile.Business.Entities;
using PelviDor.Mobile.Business.Entities.UserManagement;
using PelviDor.Mobile.Business.Entities.UserManagement.Profile;
using System.Threading.Tasks;

namespace PelviDor.Mobile.Business.Logic.UserManagement.MenuOptions.Items
{
    [ProfileParameterMenuOption(ProfileParameterEnum.ZPlatformAssignCollector)]
    public class ProfileAssignPickingsMenuOption : ProfileMenuOptionBase
    {
        public override ProfileParameterCategoryEnum Category { get; } = ProfileParameterCategoryEnum.Pickings;

        /// <summary>
        /// 1 is the lowest Order among the Pickings options in these files.
        /// </summary>
        public override int Order { get; } = 1;

        public ProfileAssignPickingsMenuOption(string parameter)
            : base(parameter)
        {
        }

        public override Task UpdateAsync()
        {
            Text = this.TextSource.GetText("MainMenuItemPresentation_AssignPickings_Title");

            // Nothing is awaited and Counter stays 0, so IsCounterVisible remains false.
            return Task.FromResult(true);
        }
    }
}
