/*
 * Defines the multimedia menu entry, tied by its attribute to the Multimedia profile parameter. It
 * reports category Statistics and Order 4, the highest among the statistics entries here, and
 * UpdateAsync only sets its localized title.
 */
using System.Threading.Tasks;
using PelviDor.Mobile.Business.Entities.UserManagement;
using PelviDor.Mobile.Business.Entities.UserManagement.Profile;

namespace PelviDor.Mobile.Business.Logic.UserManagement.MenuOptions.Items
{
	[ProfileParameterMenuOption(ProfileParameterEnum.Multimedia)]
	public class ProfileMultimediaMenuOption : ProfileMenuOptionBase
	{
		public override ProfileParameterCategoryEnum Category => ProfileParameterCategoryEnum.Statistics;
		public override int Order => 4;

		public ProfileMultimediaMenuOption(string parameter) : base(parameter)
		{
		}

		public override Task UpdateAsync()
		{
			Text = TextSource.GetText("MainMenuItemPresentation_Multimedia_Title");
			return Task.FromResult(true);
		}
	}
}
