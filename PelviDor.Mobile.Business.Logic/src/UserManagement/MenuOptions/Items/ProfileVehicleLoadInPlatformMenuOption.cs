/*
 * Defines the vehicle-load-in-platform menu entry, tied by its attribute to the
 * VehicleLoadInPlatform profile parameter. It reports category Operations and Order 7, just before
 * the unload entry at 8, and UpdateAsync only loads its localized title.
 */
using System.Threading.Tasks;
using PelviDor.Mobile.Business.Entities.UserManagement;
using PelviDor.Mobile.Business.Entities.UserManagement.Profile;

namespace PelviDor.Mobile.Business.Logic.UserManagement.MenuOptions.Items
{
	[ProfileParameterMenuOption(ProfileParameterEnum.VehicleLoadInPlatform)]
	public class ProfileVehicleLoadInPlatformMenuOption : ProfileMenuOptionBase
	{
		public override ProfileParameterCategoryEnum Category => ProfileParameterCategoryEnum.Operations;
		public override int Order => 7;

		public ProfileVehicleLoadInPlatformMenuOption(string parameter) : base(parameter)
		{
		}

		public override Task UpdateAsync()
		{
			Text = TextSource.GetText("MainMenuItemPresentation_VehicleLoadInPlatform_Title");
			return Task.FromResult(true);
		}
	}
}
