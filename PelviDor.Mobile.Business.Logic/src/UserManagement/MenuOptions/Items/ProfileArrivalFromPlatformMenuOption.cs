/*
 * Entry for arrivals from a platform, keyed by ArrivalFromPlatform in the Deliveries category; it
 * is shown when a matching profile parameter converts to true.
 */
using PelviDor.Mobile.Business.Entities.UserManagement;
using PelviDor.Mobile.Business.Entities.UserManagement.Profile;
using System.Threading.Tasks;

namespace PelviDor.Mobile.Business.Logic.UserManagement.MenuOptions.Items
{
    [ProfileParameterMenuOption(ProfileParameterEnum.ArrivalFromPlatform)]
    public class ProfileArrivalFromPlatformMenuOption : ProfileMenuOptionBase
    {
        public override ProfileParameterCategoryEnum Category => ProfileParameterCategoryEnum.Deliveries;
        public override int Order => 3;
        /// <summary>
        /// The string parameter is the attribute's enum name, passed in when the provider
        /// instantiates this type by reflection.
        /// </summary>
        public ProfileArrivalFromPlatformMenuOption(string parameter) : base(parameter) { }

        public override Task UpdateAsync()
        {
            Text = TextSource.GetText("MainMenuItemPresentation_ArrivalFromPlatform_Title");
            return Task.FromResult(true);
        }
    }
}
