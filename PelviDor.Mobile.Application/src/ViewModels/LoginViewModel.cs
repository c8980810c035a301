/*
 * Runs the login screen: it validates a ten-digit user and a password, sends them for a credential
 * and terminal check, and turns the outcome into a blocking notice or navigation to the routes or
 * main screen. Initialize loads the last logged user ids and fills User, clearing Password unless
 * navigation asked to keep it. Two menu options start a login, one with a sync reset and one
 * without. Two flags from navigation or the saved bundle decide whether the password is kept and
 * whether a one-time "unable to resume" notice is shown. VerifySDKVersion separately reads a
 * stored parameter to decide whether the device OS version is below a required minimum.
 */
using PelviDor.Mobile.Application.Core.Extensions;
using PelviDor.Mobile.Application.Core.Messages;
using PelviDor.Mobile.Application.Core.Models.ViewModelParameters;
using PelviDor.Mobile.Application.Core.Services;
using PelviDor.Mobile.Application.ViewModels.Base;
using PelviDor.Mobile.Application.ViewModels.Main;
using PelviDor.Mobile.Application.ViewModels.Routes;
using PelviDor.Mobile.Business.Entities.Common;
using PelviDor.Mobile.Business.Entities.Operation.Routes;
using PelviDor.Mobile.Business.Entities.Sync;
using PelviDor.Mobile.Business.Entities.UserManagement;
using PelviDor.Mobile.Business.Logic.Common;
using PelviDor.Mobile.Libraries.Interfaces.Common;
using PelviDor.Mobile.Libraries.Interfaces.PushNotifications;
using PelviDor.Mobile.Libraries.Utilities;
using PelviDor.Mobile.Presentation.Logic.Common;
using JalvaNex.Libraries.Core.Attributes;
using JalvaNex.Libraries.Core.Services.ApplicationContext.Model;
using JalvaNex.Libraries.Core.Services.ApplicationContext.Model.Interfaces;
using JalvaNex.Libraries.Core.Services.Navigation;
using JalvaNex.Libraries.Utilities.Extensions;
using JalvaNex.Plugins.Device.Core;
using JalvaNex.Plugins.Notification.Messages;
using MvvmCross;
using MvvmCross.ViewModels;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace PelviDor.Mobile.Application.ViewModels
{
	public class LoginViewModel : PelviDorSimpleMenuViewModel, IMvxViewModel<LoginParameters>
	{
		#region [Fields]
		/// <summary>
		/// Set by Prepare or the state bundle; when true, ResetDataAsync leaves Password as it was
		/// instead of clearing it.
		/// </summary>
		private bool _keepPreviousPassword;
		/// <summary>
		/// One-shot flag: OnViewShownAsync shows the modal notice while it is true and then clears
		/// it.
		/// </summary>
		private bool _showUnableToResume;
		private string _user;
		private string _password;
		/// <summary>
		/// Built in Initialize from the ';'-separated string held by the config service.
		/// </summary>
		private ObservableCollection<string> _lastUsersIds;
		/// <summary>
		/// These three fields are filled only by VerifySDKVersion from the three parts of the
		/// MinSDKVersion parameter.
		/// </summary>
		private int _minSDKVersion;
		private DateTime _minSDKVersionStartDate;
		private string _minSDKVersionErrorMessage;

		/// <summary>
		/// User must be numbers only 10 length
		/// </summary>
		private string _userNameRegex = @"^\d{10}$";
		#endregion [/Fields]

		#region [Properties]
		public ITerminateLogic TerminateLogic { get; }

		/// <summary>
		/// Resolved from the MvvmCross IoC container on every access rather than injected.
		/// </summary>
		protected IPushNotificationsBuilderService PushNotificationsBuilderService => Mvx.IoCProvider.Resolve<IPushNotificationsBuilderService>();

		public IServicesFacade ServicesFacade { get; }

		protected IDevice Device => ServicesFacade.Device;

		public string User
		{
			get => _user;
			set
			{
				if (_user != value)
				{
					_user = value;

					RaisePropertyChanged(() => User);
				}
			}
		}

		[DependsOn(nameof(User))]
		public string UserErrorMessage
		{
			// Checks length only: null, empty or under 10 characters gives the obligatory-field
			// text, so a 10-character value with letters shows no message yet still fails
			// CanPerformLogin.
			get => string.IsNullOrEmpty(User) || (User.Length < 10) ?
				TextSource.GetText("Message_Error_Obligatory") : null;
		}

		public string Password
		{
			get => _password;
			set
			{
				if (_password != value)
				{
					_password = value;

					RaisePropertyChanged(() => Password);
				}
			}
		}

		[DependsOn(nameof(Password))]
		public string PasswordErrorMessage
		{
			get => string.IsNullOrEmpty(Password) ? TextSource.GetText("Message_Error_Obligatory") : null;
		}

		public bool CanPerformLogin
		{
			// All three conditions must hold: for example "0123456789" passes, while "12345" or
			// "01234ABCDE" fail the regex.
			get => !User.IsNullOrEmpty() && !Password.IsNullOrEmpty() && Regex.IsMatch(User ?? String.Empty, _userNameRegex);
		}

		public ObservableCollection<string> LastUsersIds
		{
			get => _lastUsersIds;
			set
			{
				if (_lastUsersIds != value)
				{
					_lastUsersIds = value;

					RaisePropertyChanged(() => LastUsersIds);
				}
			}
		}

		public int MinSDKVersion
		{
			get => _minSDKVersion;
			set
			{
				if (_minSDKVersion != value)
				{
					_minSDKVersion = value;

					RaisePropertyChanged(() => MinSDKVersion);
				}
			}
		}

		public DateTime MinSDKVersionStartDate
		{
			get => _minSDKVersionStartDate;
			set
			{
				if (_minSDKVersionStartDate != value)
				{
					_minSDKVersionStartDate = value;

					RaisePropertyChanged(() => MinSDKVersionStartDate);
				}
			}
		}

		public string MinSDKVersionErrorMessage
		{
			get => _minSDKVersionErrorMessage;
			set
			{
				if (_minSDKVersionErrorMessage != value)
				{
					_minSDKVersionErrorMessage = value;

					RaisePropertyChanged(() => MinSDKVersionErrorMessage);
				}
			}
		}
		#endregion [/Properties]

		#region [MvvmCross View-ViewModel Lifecycle]
		public LoginViewModel(IServicesFacade servicesFacade, ITerminateLogic terminateLogic) : base(servicesFacade)
		{
			// Both dependencies are required; a null argument throws before the view model can be
			// used.
			ServicesFacade = servicesFacade ?? throw new ArgumentNullException(nameof(servicesFacade));
			TerminateLogic = terminateLogic ?? throw new ArgumentNullException(nameof(terminateLogic));
		}

		public override async Task Initialize()
		{
			await base.Initialize();

			// Mode is passed on in navigation parameters to the main, file upload and
			// configuration screens.
			Mode = InitializeModeEnum.ShowFingerprintOnStartContent;

			//Cargamos lista de últimos users logeados
			string strUsers = (await GetConfigServiceAsync()).GetLastLoggedUsersIds();
			if (string.IsNullOrEmpty(strUsers))
			{
				LastUsersIds = new ObservableCollection<string>();
			}
			else
			{
				// For example "1111111111;2222222222" gives two entries; an empty stored value
				// gives an empty list rather than a single empty entry.
				LastUsersIds = new ObservableCollection<string>(strUsers.Split(';'));
			}

			// Runs after the list is loaded so User is prefilled with the previous user's name.
			await ResetDataAsync();
		}

		public void Prepare(LoginParameters parameter)
		{
			_keepPreviousPassword = parameter.KeepPreviousPassword;
			_showUnableToResume = parameter.ShowUnableToResume;
		}

		protected override void SaveStateToBundle(IMvxBundle bundle)
		{
			// The flags are stored as bool.ToString() text and read back in ReloadFromBundle.
			bundle.Data.Add("KeepPreviousPassword", _keepPreviousPassword.ToString());
			bundle.Data.Add("ShowUnableToResume", _showUnableToResume.ToString());

			base.SaveStateToBundle(bundle);
		}

		protected override void ReloadFromBundle(IMvxBundle state)
		{
			base.ReloadFromBundle(state);

			// A missing key falls back to true for both flags.
			_keepPreviousPassword = state.GetValue("KeepPreviousPassword", true);
			_showUnableToResume = state.GetValue("ShowUnableToResume", true);
		}

		protected override async Task OnViewShownAsync()
		{
			await base.OnViewShownAsync();

			if (_showUnableToResume)
			{
				await NotificationManager.PublishInfoNotificationAsync(TextSource.GetText("Message_Info_UnableToResumeExecution"), NotificationModeEnum.Modal);

				// Cleared after showing so later view shows of this instance do not repeat the
				// notice.
				_showUnableToResume = false;
			}

			// The GPS check runs on every view show, after the optional notice.
			await this.EnsureGpsIsEnabledAsync(GpsManager);
		}
		#endregion [/MvvmCross View-ViewModel Lifecycle]

		#region [Private]
		public async Task ResetDataAsync()
		{
			// The previous user's username replaces whatever was typed.
			User = (await LoggedUser.PreviousUserAsync()).Username;

			if (!_keepPreviousPassword)
			{
				Password = string.Empty;
			}
		}

		private async Task DoLoginAsync(bool syncReset)
		{
			if (!CanPerformLogin)
			{ //Incorrecto
				// Stops before any remote call when the user is not exactly ten digits or the
				// password is empty.
				await NotificationManager.PublishErrorNotificationAsync(TextSource.GetText("Message_Error_Login_EmptyCredentials"), NotificationModeEnum.Modal);
				return;
			}

			//Reset manager
			if (syncReset)
			{
				// A login with sync reset also clears the expanded group id.
				ExpandedGroupId = "";
			}

			//Validar y descargar datos user
			var credentialCheck = await LoggedUser.LoginUserAsync(new Credentials { Username = User, Password = Password }, syncReset, GeneralConfiguration, ProfileParametersFactory);

			//No hay información suficiente en terminal para sincronizar
			if (credentialCheck.Item1 == CredentialCheckEnum.Success && (credentialCheck.Item2 == TerminalValidationEnum.DataIncomplete ||
				credentialCheck.Item2 == TerminalValidationEnum.DeviceNotFound || credentialCheck.Item2 == TerminalValidationEnum.ForceUpdate))
			{ //No hi ha informació
				// Success with incomplete data or a forced update ends here after the blocking
				// message, without logging in; only DeviceNotFound continues into
				// HandleCredentialCheckAsync, where Success finishes the login.
				await this.PublishGenericBlockingNotificationAsync(await this.GetTerminalValidationMessageAsync(credentialCheck.Item2, await ParametersManagerFactory.LoadAndGetInstanceAsync()), JalvaNex.Plugins.Notification.Messages.NotificationSeverityEnum.Information);

				if (credentialCheck.Item2 == TerminalValidationEnum.DeviceNotFound)
				{
					await HandleCredentialCheckAsync(credentialCheck.Item1, credentialCheck.Item2);
				}
				return;
			}
			else if (credentialCheck.Item1 == CredentialCheckEnum.ServerConnectionError)
			{ //Fallo en descarga de datos
				// Every outcome other than the Success cases above ends in
				// HandleCredentialCheckAsync.
				await HandleCredentialCheckAsync(credentialCheck.Item1, credentialCheck.Item2);
				return;
			}
			//El usuario no está habilitado en este terminal
			else if (credentialCheck.Item1 == CredentialCheckEnum.UserBlockedError)
			{
				await HandleCredentialCheckAsync(credentialCheck.Item1, credentialCheck.Item2);
				return;
			}
			//Not found error
			await HandleCredentialCheckAsync(credentialCheck.Item1, credentialCheck.Item2);
		}

		/// <summary>
		/// Maps each credential result to a notification, or for Success to the login steps and
		/// navigation; results not listed in the switch do nothing.
		/// </summary>
		private async Task HandleCredentialCheckAsync(CredentialCheckEnum credentialCheck, TerminalValidationEnum terminalValid)
		{
			switch (credentialCheck)
			{
				//El usuario no está habilitado en este terminal
				case CredentialCheckEnum.UserBlockedError:
					string userCode = "";

					if (!User.IsNullOrEmpty() || (User.Length == 10))
					{
						// Shows the last five characters of the user: for "1234567890" the message
						// gets "67890".
						userCode = User.Substring(5);
					}

					await NotificationManager.PublishAsync(new NotificationShowErrorMessage(this, string.Format(TextSource.GetText("Message_Error_UserExcluded"), userCode)));
					break;
				case CredentialCheckEnum.RemoteDataAccessError:
					await this.PublishGenericBlockingNotificationAsync(TextSource.GetText("Message_Error_Login_ErrorValidating"), JalvaNex.Plugins.Notification.Messages.NotificationSeverityEnum.Information);

					break;
				case CredentialCheckEnum.ServerConnectionError:
				case CredentialCheckEnum.NotFoundError:
					await this.PublishGenericBlockingNotificationAsync(TextSource.GetText("Message_Error_InvalidCredentials"), JalvaNex.Plugins.Notification.Messages.NotificationSeverityEnum.Information);

					break;
				case CredentialCheckEnum.Success:
					// The order matters: the current user is set and announced, and the id stored
					// among the last logged users, before the profile decides where to navigate.
					await LoggedUser.SetCurrentUserAsync(User);

					await NotificationManager.PublishAsync(new NotificationUserLoginMessage());

					await (await GetConfigServiceAsync()).SetLastLoggedUsersIds(User);

					var mainRoutesParameters = await (await ProfileParametersFactory.LoadAndGetInstanceAsync()).ProfileMainIsRoutesAsync();

					if (mainRoutesParameters.IsMain)
					{
						// A routes-based profile opens the routes screen and clears the navigation
						// stack.
						await this.NavigateAsync<RoutesViewModel, RoutesParameters>(new RoutesParameters { ManagementType = mainRoutesParameters.RouteType }, NavigationStackModeEnum.ClearStack);
					}
					else
					{
						await this.NavigateAsync<MainViewModel, MainParameters>(new MainParameters { NavigationParameters = new MainViewModelNavigationParameters { Mode = Mode } });

						// Unread task and service counters are refreshed only on the main screen
						// path, after navigation.
						await PushNotificationsBuilderService.UpdateTasksUnreadCounterAsync();
						await PushNotificationsBuilderService.UpdateServicesUnreadCounterAsync();
					}

					break;
				case CredentialCheckEnum.InvalidTerminal:
					// The message text is built from the terminal validation result and the
					// parameters manager.
					await this.PublishGenericBlockingNotificationAsync(await this.GetTerminalValidationMessageAsync(terminalValid, await ParametersManagerFactory.LoadAndGetInstanceAsync()), JalvaNex.Plugins.Notification.Messages.NotificationSeverityEnum.Information);

					break;

				case CredentialCheckEnum.InvalidTerminalDate:
					await this.PublishGenericBlockingNotificationAsync(TextSource.GetText("Message_Error_Login_InvalidCurrentDate"), JalvaNex.Plugins.Notification.Messages.NotificationSeverityEnum.Information);

					break;
			}
		}
		#endregion [/Private]

		#region [Commands]
		protected override IList<IOption> CreateProvidedContextCommands()
		{
			var availableOptions = base.CreateProvidedContextCommands();

			// The inherited options are discarded, so the menu holds only these four and the
			// advance option added below.
			availableOptions.Clear();
			availableOptions.Add(new Option(TextSource.GetText(Constants.LABEL_MENUITEM_COMMON_FILEUPLOAD), ProcessOptionCommand, id: Constants.MENUITEMID_FILEUPLOAD));
			availableOptions.Add(new Option(TextSource.GetText(Constants.LABEL_MENUITEM_COMMON_CONFIGURATION), ProcessOptionCommand, id: Constants.MENUITEMID_CONFIGURATION));
			availableOptions.Add(new Option(TextSource.GetText(Constants.LABEL_MENUITEM_LOGIN_LOGINWITHFULLSYNC), ProcessOptionCommand, id: Constants.MENUITEMID_LOGINWITHFULLSYNC));
			availableOptions.Add(new Option(TextSource.GetText(Constants.LABEL_MENUITEM_COMMON_EXIT), ProcessOptionCommand, id: Constants.MENUITEMID_EXIT));

			AddAdvanceOption(availableOptions);

			return availableOptions;
		}

		public override void UpdateAvailableContextCommands()
		{
			base.UpdateAvailableContextCommands();

			// Upload, full-sync login and advance stay inactive until CanPerformLogin holds;
			// configuration is always active.
			AvailableContextCommands.SafeUpdateOption(Constants.MENUITEMID_FILEUPLOAD, (Option o) => { o.IsActive = CanPerformLogin; });
			AvailableContextCommands.SafeUpdateOption(Constants.MENUITEMID_CONFIGURATION, (Option o) => { o.IsActive = true; });
			AvailableContextCommands.SafeUpdateOption(Constants.MENUITEMID_LOGINWITHFULLSYNC, (Option o) => { o.IsActive = CanPerformLogin; });
			AvailableContextCommands.SafeUpdateOption(Constants.MENUITEMID_ADVANCE, (Option o) => { o.IsActive = CanPerformLogin; });
		}

		/// <summary>
		/// Returns true for every id, including unknown ones that do nothing.
		/// </summary>
		public async override Task<bool> ProcessOptionAsync(string selectedOptionId)
		{
			switch (selectedOptionId)
			{
				case "MENUITEMID_FILEUPLOAD":
					await this.NavigateAsync<FileUploadViewModel, FileUploadParameters>(new FileUploadParameters { Mode = Mode, User = User, Password = Password });
					break;

				case "MENUITEMID_CONFIGURATION":
					// The typed user is made current before the configuration screen opens.
					await LoggedUser.SetCurrentUserAsync(User);

					await this.NavigateAsync<ConfigurationViewModel, ConfigurationParameters>(new ConfigurationParameters { Mode = Mode, User = User, CalledFromLogin = true });
					break;

				case "MENUITEMID_EXIT":
					// Exit terminates logic, removes this context and then publishes the terminate
					// notice, in that order.
					await TerminateLogic.TerminateAsync();

					ApplicationContextService.RemoveContext(this);
					await this.PublishTerminateApplicationNotificationAsync();
					break;

				case "MENUITEMID_LOGINWITHFULLSYNC":
					// The full-sync login runs without the busy wrapper used by the advance
					// option.
					await DoLoginAsync(true);
					break;

				case "MENUITEMID_ADVANCE":
					// Runs the ordinary login, without sync reset, under a busy message.
					await this.DoWorkAsync(() => DoLoginAsync(false), TextSource.GetText("Message_Busy_ValidatingLogin"));
					break;
			}

			return true;
		}

		/// <summary>
		/// Carries DependsOn for User and Password and refreshes the generic contextual menu so
		/// option states follow CanPerformLogin.
		/// </summary>
		[DependsOn(nameof(User))]
		[DependsOn(nameof(Password))]
		private async Task RefreshContextOptions()
		{
			await UpdateAvailableContextualOptionsAsync(ContextualMenuTypeEnum.GenericContextualMenu);
		}

		#endregion [/Commands]

		protected override void OnBack()
		{
			base.OnBack();
		}

		/// <summary>
		/// Returns true only when the MinSDKVersion parameter exists, has exactly three
		/// '|'-separated parts (version, yyyyMMdd start date, message), the date parses, the device
		/// OS version is lower and the current time is past the start date.
		/// </summary>
		public async Task<bool> VerifySDKVersion()
		{
			bool invalidVersion = false;

			// The work runs through DoWorkAsync with a busy message and is awaited, so the answer
			// is given once the parameters have been read.
			await this.DoWorkAsync(async () =>
			{
				var parametersManager = await ParametersManagerFactory.LoadAndGetInstanceAsync();

				// reading param parameters
				if (await parametersManager.ExistsAsync(ParametersEnum.MinSDKVersion))
				{
					string[] strArray = (await parametersManager.GetTypedValueAsync<string>(ParametersEnum.MinSDKVersion)).Split('|');

					if (strArray.SafeCount() == 3)
					{
						// Convert.ToInt32 throws on non-numeric text in this part or in
						// Device.OSVersion.
						MinSDKVersion = Convert.ToInt32(strArray[0]);

						bool isValidStartDate = DateTime.TryParseExact(strArray[1], "yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out DateTime dtMinSDKVersionStartDate);
						// On a failed parse the out value is DateTime.MinValue, which is stored
						// anyway; the message is then left unset and the result stays false.
						MinSDKVersionStartDate = dtMinSDKVersionStartDate;

						if (isValidStartDate)
						{
							MinSDKVersionErrorMessage = strArray[2].ToString();

							int iCurrentSDKVersion = Convert.ToInt32(Device.OSVersion);

							// For example, with device version 24 and minimum 26, the result is
							// true once the current time is past the start date, and false before
							// it.
							invalidVersion = (iCurrentSDKVersion < MinSDKVersion) && (DateTimeExtensions.GetCurrentDateTime(DateTime.Now) > MinSDKVersionStartDate);
						}
					}
				}
			},
            TextSource.GetText("Message_Busy_Loading"));

			// Read after the awaited work has finished, so it reflects the parameter check.
			return invalidVersion;
		}
	}
}
