/*
 * Menu option for the ZPlatformCollectedPackageCollector profile parameter under Pickings;
 * refreshing it only sets the title text.
 */
using PelviDor.Mobile.Business.Entities.UserManagement;
using PelviDor.Mobile.Business.Entities.UserManagement.Profile;
using System.Threading.Tasks;

namespace PelviDor.Mobile.Business.Logic.UserManagement.MenuOptions.Items
{
    [ProfileParameterMenuOption(ProfileParameterEnum.ZPlatformCollectedPackageCollector)]
    public class ProfileMarkPickingsMenuOption : ProfileMenuOptionBase
    {
        public override ProfileParameterCategoryEnum Category { get; } = ProfileParameterCategoryEnum.Pickings;

        /// <summary>
        /// Shares 4 with ProfileDepartureToPlatformMenuOption in Pickings, a tie when ordering by
        /// Order alone.
        /// </summary>
        public override int Order { get; } = 4;

        public ProfileMarkPickingsMenuOption(string parameter)
            : base(parameter)
        {
        }

        public override Task UpdateAsync()
        {
            Text = this.TextSource.GetText("MainMenuItemPresentation_MarkPickings_Title");

            // Synchronous completion; Counter is never set and stays 0.
            return Task.FromResult(true);
        }
    }
}
