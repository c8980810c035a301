/*
 * Validates the terminal and the app version, and records the resulting TerminalValidationEnum for
 * the logged user.
 */
namespace PelviDor.Mobile.Libraries.Interfaces.Sync {
	using PelviDor.Mobile.Business.Entities.Sync;
	using PelviDor.Mobile.Libraries.Interfaces.UserManagement;
	using System.Threading.Tasks;

	public interface ITerminalValidationService {
		Task SetTerminalValidationAsync(TerminalValidationEnum terminalValidation, ILoggedUser loggedUser);

		/// <summary>
		/// Terminal validation takes a login response and user name, and returns a bool rather than
		/// the enum.
		/// </summary>
		Task<bool> ValidateTerminalAsync(ValidateLoginResponse response, string username);
		Task<TerminalValidationEnum> ValidateVersionAsync();
	}
}
