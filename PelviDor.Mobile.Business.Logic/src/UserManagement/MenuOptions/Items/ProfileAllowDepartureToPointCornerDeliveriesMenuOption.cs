/*
 * Entry for departure to a point corner, keyed by TakeFromPointCornerDelivery rather than a name
 * matching the class, so its visibility follows that parameter's value.
 */
using PelviDor.Mobile.Business.Entities.UserManagement;
using PelviDor.Mobile.Business.Entities.UserManagement.Profile;
using System.Threading.Tasks;

namespace PelviDor.Mobile.Business.Logic.UserManagement.MenuOptions.Items
{
    [ProfileParameterMenuOption(ProfileParameterEnum.TakeFromPointCornerDelivery)]
    public class ProfileAllowDepartureToPointCornerDeliveriesMenuOption : ProfileMenuOptionBase
    {
        public override ProfileParameterCategoryEnum Category => ProfileParameterCategoryEnum.Deliveries;

        /// <summary>
        /// Sorts after the assign-in-point-corner entry (8) and before the point-corner deposit
        /// entry (10).
        /// </summary>
        public override int Order => 9;

        public ProfileAllowDepartureToPointCornerDeliveriesMenuOption(string parameter) : base(parameter)
        { }

        public override Task UpdateAsync()
        {
            Text = TextSource.GetText("MainMenuItemPresentation_DepartureToPointCornerDestination_Title");
            return Task.FromResult(true);
        }
    }
}
