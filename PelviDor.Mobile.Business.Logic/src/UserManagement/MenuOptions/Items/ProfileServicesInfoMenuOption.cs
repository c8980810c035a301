/*
 * Menu option for the PackageConsultation profile parameter in the Services category; its refresh
 * only loads the localized title.
 */
using PelviDor.Mobile.Business.Entities;
using PelviDor.Mobile.Business.Entities.UserManagement;
using PelviDor.Mobile.Business.Entities.UserManagement.Profile;
using System.Threading.Tasks;

namespace PelviDor.Mobile.Business.Logic.UserManagement.MenuOptions.Items
{
    [ProfileParameterMenuOption(ProfileParameterEnum.PackageConsultation)]
    public class ProfileServicesInfoMenuOption : ProfileMenuOptionBase
    {
        public override ProfileParameterCategoryEnum Category { get; } = ProfileParameterCategoryEnum.Services;

        /// <summary>
        /// 3 is the lowest Order among the Services options in these files.
        /// </summary>
        public override int Order { get; } = 3;

        public ProfileServicesInfoMenuOption(string parameter)
            : base(parameter)
        {
        }

        public override Task UpdateAsync()
        {
            Text = this.TextSource.GetText("MainMenuItemPresentation_ServicesInformation_Title");

            // Nothing is awaited; Counter keeps 0 and IsCounterVisible stays false.
            return Task.FromResult(true);
        }
    }
}
