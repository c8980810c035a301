/*
 * Menu option for the PickupMileageFranchise profile parameter in the Services category;
 * UpdateAsync resolves only the localized title.
 */
using PelviDor.Mobile.Business.Entities;
using PelviDor.Mobile.Business.Entities.UserManagement;
using PelviDor.Mobile.Business.Entities.UserManagement.Profile;
using System.Threading.Tasks;

namespace PelviDor.Mobile.Business.Logic.UserManagement.MenuOptions.Items
{
    [ProfileParameterMenuOption(ProfileParameterEnum.PickupMileageFranchise)]
    public class ProfileMarkServicesMenuOption : ProfileMenuOptionBase
    {
        public override ProfileParameterCategoryEnum Category { get; } = ProfileParameterCategoryEnum.Services;

        /// <summary>
        /// 5 comes after the services-info option at 3 and before pending confirmations at 6 in
        /// Services.
        /// </summary>
        public override int Order { get; } = 5;

        public ProfileMarkServicesMenuOption(string parameter)
            : base(parameter)
        {
        }

        public override Task UpdateAsync()
        {
            Text = this.TextSource.GetText("MainMenuItemPresentation_MarkServices_Title");

            // Returns a finished task; no count is computed, so IsCounterVisible stays false.
            return Task.FromResult(true);
        }
    }
}
