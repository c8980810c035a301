/*
 * Menu option for the PointCornerRemovalCourier profile parameter in the Deliveries category;
 * UpdateAsync loads only its localized title.
 */
using PelviDor.Mobile.Business.Entities;
using PelviDor.Mobile.Business.Entities.UserManagement;
using PelviDor.Mobile.Business.Entities.UserManagement.Profile;
using System.Threading.Tasks;

namespace PelviDor.Mobile.Business.Logic.UserManagement.MenuOptions.Items
{
    [ProfileParameterMenuOption(ProfileParameterEnum.PointCornerRemovalCourier)]
    public class ProfileRemoveFromPointCornerMenuOption : ProfileMenuOptionBase
    {
        public override ProfileParameterCategoryEnum Category { get; } = ProfileParameterCategoryEnum.Deliveries;

        /// <summary>
        /// 11 is the highest Order among the Deliveries options, one above the reopen option at 10.
        /// </summary>
        public override int Order { get; } = 11;

        public ProfileRemoveFromPointCornerMenuOption(string parameter)
            : base(parameter)
        {
        }

        public override Task UpdateAsync()
        {
            Text = this.TextSource.GetText("MainMenuItemPresentation_RemoveFromPointCorner_Title");

            // Synchronous completion; Counter stays at its default 0 and the badge stays hidden.
            return Task.FromResult(true);
        }
    }
}
