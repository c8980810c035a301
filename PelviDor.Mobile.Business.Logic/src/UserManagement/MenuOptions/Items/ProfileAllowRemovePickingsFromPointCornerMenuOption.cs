/*
 * Menu option for the AutomaticInPointCornerRemovalCollector profile parameter under Pickings;
 * UpdateAsync sets a localized title and nothing else.
 */
using PelviDor.Mobile.Business.Entities;
using PelviDor.Mobile.Business.Entities.UserManagement;
using PelviDor.Mobile.Business.Entities.UserManagement.Profile;
using System.Threading.Tasks;

namespace PelviDor.Mobile.Business.Logic.UserManagement.MenuOptions.Items
{
    [ProfileParameterMenuOption(ProfileParameterEnum.AutomaticInPointCornerRemovalCollector)]
    public class ProfileAllowRemovePickingsFromPointCornerMenuOption : ProfileMenuOptionBase
    {
        public override ProfileParameterCategoryEnum Category { get; } = ProfileParameterCategoryEnum.Pickings;

        /// <summary>
        /// 8 lies between the point-corner assign option at 7 and the point-corner arrival option
        /// at 9 in Pickings.
        /// </summary>
        public override int Order { get; } = 8;

        public ProfileAllowRemovePickingsFromPointCornerMenuOption(string parameter)
            : base(parameter)
        {
        }

        public override Task UpdateAsync()
        {
            Text = this.TextSource.GetText("MainMenuItemPresentation_RemovePickingFromPointCorner_Title");

            // Already-completed task; the base Counter is left at 0, keeping IsCounterVisible
            // false.
            return Task.FromResult(true);
        }
    }
}
