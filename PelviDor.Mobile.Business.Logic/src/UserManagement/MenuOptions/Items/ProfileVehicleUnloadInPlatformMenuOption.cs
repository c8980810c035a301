/*
 * Defines the vehicle-unload-in-platform menu entry, tied by its attribute to the
 * VehicleUnloadInPlatform profile parameter. It reports category Operations and Order 8, directly
 * after the load entry at 7, and UpdateAsync only loads its localized title.
 */
using System.Threading.Tasks;
using PelviDor.Mobile.Business.Entities.UserManagement;
using PelviDor.Mobile.Business.Entities.UserManagement.Profile;

namespace PelviDor.Mobile.Business.Logic.UserManagement.MenuOptions.Items
{
	[ProfileParameterMenuOption(ProfileParameterEnum.VehicleUnloadInPlatform)]
	public class ProfileVehicleUnloadInPlatformMenuOption : ProfileMenuOptionBase
	{
		public override ProfileParameterCategoryEnum Category => ProfileParameterCategoryEnum.Operations;
		public override int Order => 8;

		public ProfileVehicleUnloadInPlatformMenuOption(string parameter) : base(parameter)
		{
		}

		public override Task UpdateAsync()
		{
			Text = TextSource.GetText("MainMenuItemPresentation_VehicleUnloadInPlatform_Title");
			return Task.FromResult(true);
		}
	}
}
