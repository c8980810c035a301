/*
 * Menu option for the ZPlataformLDMArrivalCollector profile parameter in the Pickings category;
 * its refresh only resolves the title text.
 */
using PelviDor.Mobile.Business.Entities;
using PelviDor.Mobile.Business.Entities.UserManagement;
using PelviDor.Mobile.Business.Entities.UserManagement.Profile;
using System.Threading.Tasks;

namespace PelviDor.Mobile.Business.Logic.UserManagement.MenuOptions.Items
{
    [ProfileParameterMenuOption(ProfileParameterEnum.ZPlataformLDMArrivalCollector)]
    public class ProfileArrivalToPlatformMenuOption : ProfileMenuOptionBase
    {
        public override ProfileParameterCategoryEnum Category { get; } = ProfileParameterCategoryEnum.Pickings;

        /// <summary>
        /// 5 follows the two Pickings options that share 4 and comes before the confirm option at
        /// 6.
        /// </summary>
        public override int Order { get; } = 5;

        public ProfileArrivalToPlatformMenuOption(string parameter)
            : base(parameter)
        {
        }

        public override Task UpdateAsync()
        {
            Text = this.TextSource.GetText("MainMenuItemPresentation_ArrivalToPlatform_Title");

            // Returns a finished task without touching Counter, so the option never shows a count.
            return Task.FromResult(true);
        }
    }
}
