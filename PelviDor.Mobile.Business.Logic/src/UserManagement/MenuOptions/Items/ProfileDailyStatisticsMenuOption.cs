/*
 * Defines the daily statistics menu entry, tied by its attribute to the DailyStatistics profile
 * parameter. It reports category Statistics and Order 1, below operations history at 2, and
 * UpdateAsync only loads its localized title and returns a completed task.
 */
using System.Threading.Tasks;
using PelviDor.Mobile.Business.Entities.UserManagement;
using PelviDor.Mobile.Business.Entities.UserManagement.Profile;

namespace PelviDor.Mobile.Business.Logic.UserManagement.MenuOptions.Items
{
	[ProfileParameterMenuOption(ProfileParameterEnum.DailyStatistics)]
	public class ProfileDailyStatisticsMenuOption : ProfileMenuOptionBase
	{
		public override ProfileParameterCategoryEnum Category => ProfileParameterCategoryEnum.Statistics;
		public override int Order => 1;

		public ProfileDailyStatisticsMenuOption(string parameter) : base(parameter)
		{
		}

		public override Task UpdateAsync()
		{
			Text = TextSource.GetText("MainMenuItemPresentation_DailyStatistics_Title");
			return Task.FromResult(true);
		}
	}
}
