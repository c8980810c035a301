using System.Threading.Tasks;
using PelviDor.Mobile.Business.Entities.UserManagement;
using PelviDor.Mobile.Business.Entities.UserManagement.Profile;

namespace PelviDor.Mobile.Business.Logic.UserManagement.MenuOptions.Items
{
	/// <summary>
	/// Bound to ALVIVOPointAccess and shown at position 3 under Statistics, between operations
	/// history at 2 and multimedia at 4.
	/// </summary>
	[ProfileParameterMenuOption(ProfileParameterEnum.ALVIVOPointAccess)]
	public class ProfileAlvivoPointAccessMenuOption : ProfileMenuOptionBase
	{
		public override ProfileParameterCategoryEnum Category => ProfileParameterCategoryEnum.Statistics;
		public override int Order => 3;

		public ProfileAlvivoPointAccessMenuOption(string parameter) : base(parameter)
		{
		}

		public override Task UpdateAsync()
		{
			Text = TextSource.GetText("MainMenuItemPresentation_AlvivoPointAccess_Title");
			return Task.FromResult(true);
		}
	}
}
