/*
 * Menu option for the AutomaticInPointCornerArrivalCollector profile parameter, placed in the
 * Pickings category; UpdateAsync only loads its localized title.
 */
using PelviDor.Mobile.Business.Entities;
using PelviDor.Mobile.Business.Entities.UserManagement;
using PelviDor.Mobile.Business.Entities.UserManagement.Profile;
using System.Threading.Tasks;

namespace PelviDor.Mobile.Business.Logic.UserManagement.MenuOptions.Items
{
    [ProfileParameterMenuOption(ProfileParameterEnum.AutomaticInPointCornerArrivalCollector)]
    public class ProfileAllowArrivalFromPointCornerPickingsMenuOption : ProfileMenuOptionBase
    {
        public override ProfileParameterCategoryEnum Category { get; } = ProfileParameterCategoryEnum.Pickings;

        /// <summary>
        /// 9 is the highest Order among the Pickings options in these files.
        /// </summary>
        public override int Order { get; } = 9;

        public ProfileAllowArrivalFromPointCornerPickingsMenuOption(string parameter)
            : base(parameter)
        {
        }

        public override Task UpdateAsync()
        {
            Text = this.TextSource.GetText("MainMenuItemPresentation_ArrivalFromPointCornerOrigin_Title");

            // Completes at once without setting Counter, which stays at its default 0, so
            // IsCounterVisible stays false.
            return Task.FromResult(true);
        }
    }
}
