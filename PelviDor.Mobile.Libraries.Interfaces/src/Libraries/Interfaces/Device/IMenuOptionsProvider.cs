/*
 * Supplies profile menu options, either all of them or only the frequent ones, and a description
 * for each ProfileParameterEnum.
 */
namespace PelviDor.Mobile.Libraries.Interfaces.Device
{
    using Configuration;
    using PelviDor.Mobile.Business.Entities.UserManagement;
    using System.Collections.Generic;
    using System.Threading.Tasks;

    public interface IMenuOptionsProvider
	{
		Task<IEnumerable<IProfileMenuOption>> GetMenuOptionsAsync();
		/// <summary>
		/// Only the frequent list takes the general configuration, which declares the frequent-menu
		/// list and its maximum.
		/// </summary>
		Task<IEnumerable<IProfileMenuOption>> GetFrequentMenuOptionsAsync(IGeneralConfiguration generalConfiguration);
		string GetMenuOptionDescription(ProfileParameterEnum profileParameter);
    }
}
