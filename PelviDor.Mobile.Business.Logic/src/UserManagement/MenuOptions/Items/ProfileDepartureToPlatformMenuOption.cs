/*
 * Menu option for the ZPlatformLDMDepartureCollector profile parameter under Pickings; its refresh
 * only loads the localized title.
 */
using PelviDor.Mobile.Business.Entities;
using PelviDor.Mobile.Business.Entities.UserManagement;
using PelviDor.Mobile.Business.Entities.UserManagement.Profile;
using System.Threading.Tasks;

namespace PelviDor.Mobile.Business.Logic.UserManagement.MenuOptions.Items
{
    [ProfileParameterMenuOption(ProfileParameterEnum.ZPlatformLDMDepartureCollector)]
    public class ProfileDepartureToPlatformMenuOption : ProfileMenuOptionBase
    {
        public override ProfileParameterCategoryEnum Category { get; } = ProfileParameterCategoryEnum.Pickings;

        /// <summary>
        /// Shares 4 with ProfileMarkPickingsMenuOption in Pickings, so the two tie when compared by
        /// Order alone.
        /// </summary>
        public override int Order { get; } = 4;

        public ProfileDepartureToPlatformMenuOption(string parameter)
            : base(parameter)
        {
        }

        public override Task UpdateAsync()
        {
            Text = this.TextSource.GetText("MainMenuItemPresentation_DepartureToPlatform_Title");

            // Returns a completed task; Counter stays 0, so IsCounterVisible is false.
            return Task.FromResult(true);
        }
    }
}
