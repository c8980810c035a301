/*
 * Menu option for the AutomaticInPointCornerAssignCollector profile parameter in the Pickings
 * category; refreshing it only sets the title text.
 */
using PelviDor.Mobile.Business.Entities;
using PelviDor.Mobile.Business.Entities.UserManagement;
using PelviDor.Mobile.Business.Entities.UserManagement.Profile;
using System.Threading.Tasks;

namespace PelviDor.Mobile.Business.Logic.UserManagement.MenuOptions.Items
{
    [ProfileParameterMenuOption(ProfileParameterEnum.AutomaticInPointCornerAssignCollector)]
    public class ProfileAllowAssignPickingsInPointCornerMenuOption : ProfileMenuOptionBase
    {
        public override ProfileParameterCategoryEnum Category { get; } = ProfileParameterCategoryEnum.Pickings;

        /// <summary>
        /// 7 sits between the point-corner arrival option at 9 and the point-corner removal option
        /// at 8 within Pickings.
        /// </summary>
        public override int Order { get; } = 7;

        public ProfileAllowAssignPickingsInPointCornerMenuOption(string parameter)
            : base(parameter)
        {
        }

        public override Task UpdateAsync()
        {
            Text = this.TextSource.GetText("MainMenuItemPresentation_AssignPickingInPointCorner_Title");

            // Completes synchronously; no count is ever set, so Counter stays 0 and no badge
            // shows.
            return Task.FromResult(true);
        }
    }
}
