/*
 * Defines the operations history menu entry, tied by its attribute to the OperationsHistory
 * profile parameter. It reports category Statistics and Order 2, between daily statistics at 1 and
 * the ALVIVO point access entry at 3, and UpdateAsync only sets the title.
 */
using System.Threading.Tasks;
using PelviDor.Mobile.Business.Entities.UserManagement;
using PelviDor.Mobile.Business.Entities.UserManagement.Profile;

namespace PelviDor.Mobile.Business.Logic.UserManagement.MenuOptions.Items
{
	[ProfileParameterMenuOption(ProfileParameterEnum.OperationsHistory)]
	public class ProfileOperationsHistoryMenuOption : ProfileMenuOptionBase
	{
		public override ProfileParameterCategoryEnum Category => ProfileParameterCategoryEnum.Statistics;
		public override int Order => 2;

		public ProfileOperationsHistoryMenuOption(string parameter) : base(parameter)
		{
		}

		public override Task UpdateAsync()
		{
			Text = TextSource.GetText("MainMenuItemPresentation_OperationsHistory_Title");
			return Task.FromResult(true);
		}
	}
}
