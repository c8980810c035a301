/*
 * Menu option for the AutomaticTransitMarking profile parameter in the DestinationFranchise
 * category; its refresh only loads the title.
 */
using PelviDor.Mobile.Business.Entities.UserManagement;
using PelviDor.Mobile.Business.Entities.UserManagement.Profile;
using System.Threading.Tasks;

namespace PelviDor.Mobile.Business.Logic.UserManagement.MenuOptions.Items
{
    [ProfileParameterMenuOption(ProfileParameterEnum.AutomaticTransitMarking)]
    public class ProfileMarkTransitMenuOption : ProfileMenuOptionBase
    {
        public override ProfileParameterCategoryEnum Category { get; } = ProfileParameterCategoryEnum.DestinationFranchise;

        /// <summary>
        /// Shares 5 with ProfileVehicleEntryInPlatform in DestinationFranchise, so Order alone does
        /// not decide which comes first.
        /// </summary>
        public override int Order { get; } = 5;

        public ProfileMarkTransitMenuOption(string parameter)
            : base(parameter)
        {
        }

        public override Task UpdateAsync()
        {
            Text = this.TextSource.GetText("MainMenuItemPresentation_MarkTransit");

            // Already-completed task that leaves Counter at its default 0.
            return Task.FromResult(true);
        }
    }
}
