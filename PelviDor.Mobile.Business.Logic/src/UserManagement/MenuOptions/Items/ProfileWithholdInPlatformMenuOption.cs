/*
 * Defines the withhold-in-platform menu entry, tied by its attribute to the WithholdInPlatform
 * profile parameter. It reports category Operations and Order 3, below the load and unload entries
 * at 7 and 8, and UpdateAsync only sets its localized title.
 */
using System.Threading.Tasks;
using PelviDor.Mobile.Business.Entities.UserManagement;
using PelviDor.Mobile.Business.Entities.UserManagement.Profile;

namespace PelviDor.Mobile.Business.Logic.UserManagement.MenuOptions.Items
{
	[ProfileParameterMenuOption(ProfileParameterEnum.WithholdInPlatform)]
	public class ProfileWithholdInPlatformMenuOption : ProfileMenuOptionBase
	{
		public override ProfileParameterCategoryEnum Category => ProfileParameterCategoryEnum.Operations;
		public override int Order => 3;

		public ProfileWithholdInPlatformMenuOption(string parameter) : base(parameter)
		{
		}

		public override Task UpdateAsync()
		{
			Text = TextSource.GetText("MainMenuItemPresentation_WithholdInPlatform_Title");
			return Task.FromResult(true);
		}
	}
}
