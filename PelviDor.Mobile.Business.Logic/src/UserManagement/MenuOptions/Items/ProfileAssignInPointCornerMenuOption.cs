/*
 * Entry keyed by AssignInPointCorner, grouped under Deliveries and ordered 8, after assign
 * deliveries (5) and before point-corner departure (9).
 */
using PelviDor.Mobile.Business.Entities.UserManagement;
using PelviDor.Mobile.Business.Entities.UserManagement.Profile;
using System.Threading.Tasks;

namespace PelviDor.Mobile.Business.Logic.UserManagement.MenuOptions.Items
{
    [ProfileParameterMenuOption(ProfileParameterEnum.AssignInPointCorner)]
    public class ProfileAssignInPointCornerMenuOption : ProfileMenuOptionBase
    {
        public override ProfileParameterCategoryEnum Category => ProfileParameterCategoryEnum.Deliveries;

        public override int Order => 8;

        public ProfileAssignInPointCornerMenuOption(string parameter) : base(parameter)
        {}
        
        /// <summary>
        /// Completes immediately after setting the title text from the resource key.
        /// </summary>
        public override Task UpdateAsync()
        {
            Text = TextSource.GetText("MainMenuItemPresentation_AssignInPointCorner_Title");
            return Task.FromResult(true);
        }
    }
}
