/*
 * Delivery-category entry keyed by the AllowDeliveryWithManifest parameter. The provider creates
 * it through its single-string constructor, and it only sets a localized title.
 */
using PelviDor.Mobile.Business.Entities.UserManagement;
using PelviDor.Mobile.Business.Entities.UserManagement.Profile;
using System.Threading.Tasks;

namespace PelviDor.Mobile.Business.Logic.UserManagement.MenuOptions.Items
{
    [ProfileParameterMenuOption(ProfileParameterEnum.AllowDeliveryWithManifest)]
    public class ProfileAllowDeliveryWithManifestMenuOption : ProfileMenuOptionBase
    {
        public override ProfileParameterCategoryEnum Category => ProfileParameterCategoryEnum.Deliveries;

        /// <summary>
        /// Equal to the point-corner arrival option's Order, so the stable sort keeps whichever
        /// group the provider enumerates first.
        /// </summary>
        public override int Order => 12;

        public ProfileAllowDeliveryWithManifestMenuOption(string parameter) : base(parameter)
        { }

        public override Task UpdateAsync()
        {
            Text = TextSource.GetText("MainMenuItemPresentation_AllowDeliveryWithManifest_Title");
            return Task.FromResult(true);
        }
    }
}
