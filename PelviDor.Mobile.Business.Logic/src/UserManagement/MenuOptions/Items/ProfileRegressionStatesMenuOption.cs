/*
 * Menu option for the UpdatePackagesDeliveryCourier profile parameter in the Services category;
 * its refresh only resolves the title.
 */
using PelviDor.Mobile.Business.Entities;
using PelviDor.Mobile.Business.Entities.UserManagement;
using PelviDor.Mobile.Business.Entities.UserManagement.Profile;
using System.Threading.Tasks;

namespace PelviDor.Mobile.Business.Logic.UserManagement.MenuOptions.Items
{
    [ProfileParameterMenuOption(ProfileParameterEnum.UpdatePackagesDeliveryCourier)]
    public class ProfileRegressionStatesMenuOption : ProfileMenuOptionBase
    {
        public override ProfileParameterCategoryEnum Category { get; } = ProfileParameterCategoryEnum.Services;

        /// <summary>
        /// 7 is the highest Order among the Services options in these files.
        /// </summary>
        public override int Order { get; } = 7;

        public ProfileRegressionStatesMenuOption(string parameter)
            : base(parameter)
        {
        }

        public override Task UpdateAsync()
        {
            Text = this.TextSource.GetText("MainMenuItemPresentation_RegressionStates_Title");

            // Returns a completed task without setting Counter, leaving IsCounterVisible false.
            return Task.FromResult(true);
        }
    }
}
