/*
 * Manages the signed-in user of the mobile app. It checks credentials locally or against the
 * server, and refreshes reference data when the user, franchise or profile changes or a reset is
 * requested. It then starts the per-session services such as GPS, synchronization, push
 * registration and notification monitoring. LoginUserAsync drives the full path through
 * ValidateCredentialsAsync, GetReferenceDataAsync and OnUserLoginAsync, while
 * TryLoginLastUserAsync and TryQuickLoginAsync reuse the last stored user and its saved password.
 * The User and UserLoggedIn properties are state shared by these methods and by the two
 * notification handlers subscribed in the constructor. LogoffUserAsync stops the services started
 * at login and clears the logged-in flag.
 */
using Microsoft.AppCenter;
using PelviDor.Mobile.Business.Entities.Operation.OperationsModels;
using PelviDor.Mobile.Business.Entities.Sync;
using PelviDor.Mobile.Business.Logic.Common;
using PelviDor.Mobile.Business.Logic.MobileOperations;
using PelviDor.Mobile.Business.Logic.Notifications;
using PelviDor.Mobile.Business.Logic.Operation;
using PelviDor.Mobile.Business.Logic.Operation.Services.Lists;
using PelviDor.Mobile.Business.Logic.Sync;
using PelviDor.Mobile.Business.Logic.Messaging;
using PelviDor.Mobile.Business.Logic.StateNotifications;
using PelviDor.Mobile.Libraries.Interfaces.Common;
using PelviDor.Mobile.Libraries.Interfaces.Configuration;
using PelviDor.Mobile.Libraries.Interfaces.PushNotifications;
using PelviDor.Mobile.Libraries.Interfaces.Resources.Configuration;
using PelviDor.Mobile.Libraries.Interfaces.Sync;
using PelviDor.Mobile.Libraries.Utilities;
using JalvaNex.Libraries.Utilities.Extensions;
using JalvaNex.Plugins.Barcode;
using JalvaNex.Plugins.Bluetooth.Core;
using JalvaNex.Plugins.Device.Core;
using PelviDor.Plugins.GpsStatus.Core;
using JalvaNex.Plugins.Notification;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using PelviDor.Mobile.Libraries.Interfaces.UserManagement;
using PelviDor.Mobile.Business.Entities.UserManagement;
using PelviDor.Mobile.Resources.Local;
using PelviDor.Mobile.Plugins.GpsExtended;
using JalvaNex.Plugins.Notification.Core;
using PelviDor.Mobile.Libraries.Interfaces.Common.CollectionChanges;
using PelviDor.Mobile.Business.Entities.Common;
using System.Linq;
using PelviDor.Mobile.Libraries.Logging;
using PelviDor.Mobile.Libraries.Interfaces.Resources.Remote;
using PelviDor.Mobile.Resources.Remote;
using System.Collections.Generic;

namespace PelviDor.Mobile.Business.Logic.UserManagement
{
    /// <summary>
    /// Implements ILoggedUser on top of the injected services plus several singletons
    /// (Synchronization, AllServices, MessagesList, MobileOperationsList, NotificationsMonitor)
    /// reached through their Instance members.
    /// </summary>
    public class LoggedUser : ILoggedUser
    {
        /// <summary>
        /// Token for the subscription to collection changes of the excluded user IDs parameter;
        /// released in the finalizer.
        /// </summary>
        private SubscriptionToken _parametersChangedToken = null;
        /// <summary>
        /// Token for the subscription to credentials collection changes, released in the finalizer
        /// together with the one above.
        /// </summary>
        private SubscriptionToken _credentialsChangedToken = null;

        /// <summary>
        /// Replaced as a whole on each successful login, while OnCredentialsChangedAsync only
        /// updates its Profile in place.
        /// </summary>
        public UserInfo User { get; private set; }
        /// <summary>
        /// Set true in OnUserLoginAsync and false in LogoffUserAsync; TryLoginLastUserAsync uses it
        /// to skip a second login, and CompareToCurrentUser uses it to reject matches when nobody
        /// is logged in.
        /// </summary>
        public bool UserLoggedIn { get; private set; }

        protected IDevice Device { get; }
        protected IConfigurationServiceLoader ConfigServiceLoader { get; }
        public IAsyncLoadableFactory<ICredentialsList> CredentialsListFactory { get; }
        protected IGpsManager GpsManager { get; }
        protected Store LocalStore { get; }
        protected INormalizerGeocoderProvider NormalizerGeocoderProvider { get; }
        private INotificationService NotificationService { get; }
        protected IAsyncLoadableFactory<IParametersManager> ParametersManagerFactory { get; }
        protected IPushNotificationsBuilderService PushNotificationsBuilderService { get; }
        protected Resources.Remote.IRemoteStore RemoteStore { get; }
        public IAllServiceListConfigs ServiceListConfigs { get; }
        protected ITerminalValidationService TerminalValidationService { get; }
        protected ITextSource TextSource { get; }

        public LoggedUser(
            IConfigurationServiceLoader configurationServiceLoader,
            IAsyncLoadableFactory<ICredentialsList> credentialsListFactory,
            IDevice device,
            IGpsManager gpsManager,
            Store localStore, 
            INormalizerGeocoderProvider normalizerGeocoderProvider,
            INotificationService notificationService,
            IAsyncLoadableFactory<IParametersManager> parametersManagerFactory,
            IPushNotificationsBuilderService pushNotificationsBuilderService,
            Resources.Remote.IRemoteStore remoteStore,
            IAllServiceListConfigs serviceListConfigs,
            ITerminalValidationService terminalValidationService,
            ITextSource textSource)
        {
            // Profile, StoreID, UserID and Username all start empty, so OnExcludedIdsChangedAsync
            // skips its check until a login sets a real UserID.
            User = new UserInfo()
            {
                Profile = "",
                StoreID = "",
                UserID = "",
                Username = ""
            };
            UserLoggedIn = false;
            // Every dependency is required. A null argument throws ArgumentNullException before
            // any subscription is made, so the finalizer then finds both tokens null and does
            // nothing.
            ConfigServiceLoader = configurationServiceLoader ?? throw new ArgumentNullException(nameof(configurationServiceLoader));
            CredentialsListFactory = credentialsListFactory ?? throw new ArgumentNullException(nameof(credentialsListFactory));
            Device = device ?? throw new ArgumentNullException(nameof(device));
            GpsManager = gpsManager ?? throw new ArgumentNullException(nameof(gpsManager));
            LocalStore = localStore ?? throw new ArgumentNullException(nameof(localStore));
            NormalizerGeocoderProvider = normalizerGeocoderProvider ?? throw new ArgumentNullException(nameof(normalizerGeocoderProvider));
            NotificationService = notificationService ?? throw new ArgumentNullException(nameof(notificationService));
            ParametersManagerFactory = parametersManagerFactory ?? throw new ArgumentNullException(nameof(parametersManagerFactory));
            PushNotificationsBuilderService = pushNotificationsBuilderService ?? throw new ArgumentNullException(nameof(pushNotificationsBuilderService));
            RemoteStore = remoteStore ?? throw new ArgumentNullException(nameof(remoteStore));
            ServiceListConfigs = serviceListConfigs ?? throw new ArgumentNullException(nameof(serviceListConfigs));
            TerminalValidationService = terminalValidationService ?? throw new ArgumentNullException(nameof(terminalValidationService));
            TextSource = textSource ?? throw new ArgumentNullException(nameof(textSource));

            // Subscribes to collection-change messages keyed by the UserIdsExcluded parameter
            // name, so a block added by an administrator can reach a user who is already logged
            // in.
            _parametersChangedToken = NotificationService.Subscribe<NotificationCollectionChangedMessage>(OnExcludedIdsChangedAsync, ParametersEnum.UserIdsExcluded.ToString());
            // Second subscription, keyed by the credentials name; its handler keeps User.Profile
            // in step with the stored credentials.
            _credentialsChangedToken = NotificationService.Subscribe<NotificationCollectionChangedMessage>(OnCredentialsChangedAsync, "credentials");
        }

        /// <summary>
        /// Releases both subscriptions when the object is collected; each token is cleared after
        /// unsubscribing so it is released only once.
        /// </summary>
        ~LoggedUser()
        {
            if (_parametersChangedToken != null)
            {
                NotificationService?.Unsubscribe(_parametersChangedToken);
                _parametersChangedToken = null;
            }

            if (_credentialsChangedToken != null)
            {
                NotificationService?.Unsubscribe(_credentialsChangedToken);
                _credentialsChangedToken = null;
            }
        }

        /// <summary>
        /// Does all the work for the login
        /// </summary>
        public async Task<Tuple<CredentialCheckEnum, TerminalValidationEnum>> LoginUserAsync(
            Credentials credentials, 
            bool userResetSync, 
            IGeneralConfiguration generalConfiguration,
            IAsyncLoadableFactory<IProfileParametersList> profileParametersListFactory)
        {
            // A credentials object already flagged invalid stops the login at once with
            // DatabaseError, without touching the server or local data.
            if (credentials.InvalidCredentials)
            {
                return new Tuple<CredentialCheckEnum, TerminalValidationEnum>(CredentialCheckEnum.DatabaseError, TerminalValidationEnum.Validated);
            }

            // A user-requested reset sync first resets the remote store's timeout; the same flag
            // later forces the reference tables to be cleared.
            if (userResetSync)
            {
                RemoteStore.ResetTimeout();
            }

            // Usernames are split into a five-character franchise ID and a five-character user ID;
            // any other length gives two empty IDs (see GetUserAndFranchise).
            Tuple<string, string> userAndFranchise = GetUserAndFranchise(credentials.Username);
            var userID = userAndFranchise.Item1;
            var franchiseID = userAndFranchise.Item2;

            // Does the current user is different from the login user?
            var config = await GetConfigServiceAsync();
            // The last user stored in configuration decides whether local service data belongs to
            // someone else; it is read here, before OnUserLoginAsync overwrites it.
            var previousUserName = config.GetLastUser();
            bool isDifferentUser = credentials.Username != previousUserName;

            // Manage credentials
            ValidateCredentialsResult credentialsValidation = await ValidateCredentialsAsync(credentials);

            // Error, ForbiddenUpdateDate and Forbidden all come from ValidateCredentialsAsync and
            // are returned unchanged, together with the terminal validation it reported.
            if (credentialsValidation.CredentialChek == CredentialCheckEnum.Error
                || credentialsValidation.CredentialChek == CredentialCheckEnum.ForbiddenUpdateDate
                || credentialsValidation.CredentialChek == CredentialCheckEnum.Forbidden)
            {
                // Return error
                return credentialsValidation.ToTuple();
            }
            else if (credentialsValidation.CredentialChek == CredentialCheckEnum.Invalid)
            {
                // Failure, the user is not valid
                return credentialsValidation.ToTuple();
            }
            else if (credentialsValidation.CredentialChek == CredentialCheckEnum.Valid)
            {
                // Switching users drops the previous user's service assignments and resets the
                // services sync, before any reference data is considered.
                if (isDifferentUser)
                {
                    // Try to empty the previous user's data
                    await LocalStore.ServiceAssignments.DeleteAsync();
                    await SyncReset.ResetAsync(Business.Entities.Sync.SyncTypeEnum.Services);
                }

                // Same user logging in again (or different?). Check reference data
                bool profilesAreEqual = await (await profileParametersListFactory.LoadAndGetInstanceAsync()).CompareProfilesAsync(credentials.Username, previousUserName);
                // Franchise of the previous user, derived the same way; for example, a previous
                // username ABCDE12345 gives ABCDE, and a different franchise prefix in the new
                // username forces clearTables.
                string previousFranchiseID = GetUserAndFranchise(previousUserName).Item2 ?? default;
                ICredentialsList credentialsList = await CredentialsListFactory.LoadAndGetInstanceAsync();
                // Tables are cleared when a reset was requested, when the franchise changed, or
                // when no credentials are stored locally yet.
                bool clearTables = userResetSync 
                    || franchiseID != previousFranchiseID 
                    || credentialsList.Count == 0 ;

                // Reference data is downloaded when tables must be cleared, when the server
                // confirmed the credentials during this login, or when the two users' profiles
                // differ; an offline login by the same user with the same profile skips the
                // download.
                if (clearTables
                    || credentialsValidation.ValidatedOnline == true
                    || !profilesAreEqual)
                {
                    // Different user as last time, reset and try to get new user's reference data
                    SyncResultEnum referenceDataResult = SyncResultEnum.Unknown;
                    // Exceptions from the download are logged and leave the result Unknown, so
                    // they are handled below as a failed sync rather than propagating.
                    try
                    {
                        referenceDataResult = await GetReferenceDataAsync(userID, franchiseID, credentials.Password, userResetSync, clearTables).ConfigureAwait(false);
                    }
                    catch (Exception ex)
                    {
                        await LoggingManager.Instance.ErrorAsync(ex, "Error getting reference data on login");
                    }

                    // Restore current user in database
                    if (!referenceDataResult.Has(SyncResultEnum.Success))
                    {
                        await SyncReset.ResetAsync(SyncTypeEnum.All, userID);
                        var error = new Tuple<CredentialCheckEnum, TerminalValidationEnum>(CredentialCheckEnum.Error, credentialsValidation.TerminalValidation);

                        return error;
                    }

                    // The version check runs again once the reference data is in place, and its
                    // result replaces the terminal validation reported by
                    // ValidateCredentialsAsync.
                    credentialsValidation.TerminalValidation = await TerminalValidationService.ValidateVersionAsync();

                    // A forced update also wipes the user's sync data and returns Valid with
                    // ForceUpdate; OnUserLoginAsync is not reached, so UserLoggedIn stays as it
                    // was.
                    if (credentialsValidation.TerminalValidation == TerminalValidationEnum.ForceUpdate)
                    {
                        await SyncReset.ResetAsync(SyncTypeEnum.All, userID);

                        return credentialsValidation.ToTuple();
                    }

                    // Take the profile from the updated credentials
                    credentials.Profile = credentialsList[credentials.Username].Profile;
                }

                // Check if user is blocked by admin
                if (await ParametersManagerFactory.ExistsAsync(ParametersEnum.UserIdsExcluded))
                {
                    // The parameter holds user IDs separated by semicolons; for example,
                    // 00001;00002 lists two IDs, and each entry is compared exactly with userID.
                    var userIdsExcludedParam = await ParametersManagerFactory.GetParamAsync<string>(ParametersEnum.UserIdsExcluded);
                    var userExcludedParamList = userIdsExcludedParam.Split(';').ToList();

                    if (userExcludedParamList.Contains(userID))
                    {
                        // A blocked user gets UserBlocked even though the credentials were valid,
                        // and none of the session services are started.
                        return new Tuple<CredentialCheckEnum, TerminalValidationEnum>(CredentialCheckEnum.UserBlocked, TerminalValidationEnum.Validated);
                    }
                }

                // The user can access
                await OnUserLoginAsync(credentials, userResetSync, userID, franchiseID, isDifferentUser, generalConfiguration);
            }
            else
            {
                // Unknown credential status
                var operation = new UploadOperation(
                    new MobileOperationLoginUserNameInvalidModel(), "") { Details = credentials.Username };
                // Any credential status not handled above is recorded as a LoginUserNameInvalid
                // upload operation carrying the username, with a newly generated Guid, and then
                // returned to the caller.
                await MobileOperationsList.Instance.AddOperationAsync(Business.Entities.Sync.OperationTypeEnum.LoginUserNameInvalid, operation, System.Guid.NewGuid());
            }

            // Reached after a successful login and after the branch for unhandled statuses; the
            // tuple carries the status and terminal validation but not ValidatedOnline.
            return credentialsValidation.ToTuple();
        }

        /// <summary>
        /// Process the user login after all prerequisites are done
        /// </summary>
        private async Task OnUserLoginAsync(Credentials credentials, bool resetSync, string userID, string franchiseID, bool isDifferentUser, IGeneralConfiguration generalConfiguration)
        {
            // The App Center user ID is the device ID, a colon, then franchise ID followed by user
            // ID, which for a ten-character username equals that username.
            Microsoft.AppCenter.AppCenter.SetUserId($"{Device.DeviceId}:{franchiseID}{userID}");
            // The three singletons are obtained once here and shared by the later steps of the
            // session start.
            var allServices = await AllServices.Instance;
            var synchronization = await Synchronization.Instance;
            var messagesList = await MessagesList.Instance;

            // User is replaced with a new object rather than edited, with the profile taken from
            // the credentials passed in.
            User = new UserInfo()
            {
                Profile = credentials.Profile,
                StoreID = franchiseID,
                UserID = userID,
                Username = credentials.Username
            };

            // Save to configuration
            await (await GetConfigServiceAsync()).SetUserAsync(User);

            // Set after the user is saved to configuration and before any service starts, so code
            // reached from the steps below already sees a logged-in state.
            UserLoggedIn = true;

            // Clear services order for new user
            if (isDifferentUser || resetSync)
            {
                // Order -1 with no manual order resets the stored service ordering for this
                // username.
                await (await GetConfigServiceAsync()).SetServicesOrderAsync(User.Username, -1);
                await (await GetConfigServiceAsync()).SetHasManualOrderAsync(false);

                // The counters are strings, and all six reset to 0 for a new user or a reset sync;
                // this builder instance is resolved from the MvvmCross container, not taken from
                // the injected property.
                var notification = MvvmCross.Mvx.IoCProvider.Resolve<IPushNotificationsBuilderService>();
                notification.LatePickingsCount = "0";
                notification.LateTasksCount = "0";
                notification.MessagesCount = "0";
                notification.NewDeliveriesCount = "0";
                notification.NewPickingsCount = "0";
                notification.NewTasksCount = "0";
            }

            // The default order is applied when none is stored, or when the user changed or a
            // reset was requested, which matches the stored order cleared just above.
            var orderType = await ServicesOrderManager.GetCurrentOrderTypeAsync();
            if (orderType == Business.Entities.Operation.ServicesOrderEnum.NONE || isDifferentUser || resetSync)
            {
                // Apply the default services order
                await ServicesOrderManager.ReorderAsync(allServices.Services.Values);
            }

            // Geofences for the loaded services are registered before GPS starts below.
            await allServices.RegisterGeofencesAsync();

            // Service list configuration is loaded on every login, after the services have been
            // ordered.
            await ServiceListConfigs.LoadAsync();

            // Start GPS
            await GpsManager.StartAsync();

            // Sent before the sync starts: its upload disposes the HttpClient the sync's requests share.
            await ConfigurePushNotificationsAsync(synchronization);

            // Processing services
            await synchronization.StartAsync();

            // Login-time configuration runs only after synchronization has been started.
            await generalConfiguration.SetConfigsOnUserLoginAsync();

            // Start the notifications monitor
            await NotificationsMonitor.Instance.StartAsync().ConfigureAwait(false);

            // Self-generated messages are processed once per login, after the notifications
            // monitor has started.
            await messagesList.ProcessSelfGeneratedMessagesAsync();

            // The last user is stored near the end, so a failure in an earlier step keeps the
            // previous value, and the next LoginUserAsync still compares against that earlier
            // user.
            await (await GetConfigServiceAsync()).SetLastUserAsync(User.Username);

            await CreateSessionInitializedMobileOperation(resetSync, generalConfiguration);

            // Published after the session services have started, carrying this instance and
            // whether the user changed.
            await NotificationService.PublishAsync(new NotificationUserLoggedInMessage(this, isDifferentUser));

            // Init normalizer geocoder provider
            string apiKey = await ParametersManagerFactory.GetParamAsync<string>(ParametersEnum.NormalizerGeocoderApiKey);
            // The geocoder is initialized last, from two parameters read after any reference data
            // sync of this login.
            int apiPriority = await ParametersManagerFactory.GetParamAsync<int>(ParametersEnum.NormalizerGeocoderApiPriority);
            NormalizerGeocoderProvider.Init(apiKey, apiPriority);
        }

        /// <summary>
        /// Get the status of the user's credentials and image (if user and password are provided in arguments)
        /// </summary>
        private async Task<ValidateCredentialsResult> ValidateCredentialsAsync(Credentials credentials)
        {
            // Holds the caught exception so it can be logged after the try block, where the switch
            // on the exception code decides the result.
            object exc = default;
            bool validatedOnline = false;
            var synchronization = await Synchronization.Instance;
            TerminalValidationEnum terminalValidation = TerminalValidationEnum.Validated;
            // Local check against the stored credentials list; it becomes the result only when no
            // online check is needed.
            CredentialCheckEnum credentialCheck = await CredentialsListFactory.CredentialExistsAsync(credentials);

            // If the device clock reads earlier than the newest stored operation time, the clock
            // is treated as wrong; for example, operations logged up to 10:00 while the clock
            // shows 09:30 set invalidCurrentDate.
            DateTime maxOperationTime = await MobileOperationsList.Instance.GetMaxOperationTimeAsync();
            bool invalidCurrentDate = DateTime.Now.GetCurrentDateTime() < maxOperationTime;

            var config = (await GetConfigServiceAsync()).GetTerminalValidation();
            // Any stored terminal validation other than Validated forces an online check, even for
            // credentials that match locally.
            bool validateOnline = (TerminalValidationEnum)config != TerminalValidationEnum.Validated;

            // Online validation runs for unknown or profile-mismatched local credentials, an
            // unvalidated terminal or a suspect clock; otherwise the local result is returned with
            // Validated and ValidatedOnline false.
            if ((credentialCheck == CredentialCheckEnum.Invalid
                || credentialCheck == CredentialCheckEnum.Profile
                || validateOnline)
                || invalidCurrentDate)
            {
                if (invalidCurrentDate)
                {
                    var franchiseID = GetUserAndFranchise(credentials.Username).Item2 ?? default;

                    // The date must sync successfully before the server is asked to validate; any
                    // other sync result refuses the login with ForbiddenUpdateDate.
                    if (await synchronization.SynchronizeDateAsync(franchiseID, credentials.Username, credentials.Password, true) != SyncResultEnum.Success)
                    {
                        return new ValidateCredentialsResult(CredentialCheckEnum.ForbiddenUpdateDate, terminalValidation, validatedOnline);
                    }
                }

                // This default response is used by the switch's default case only after the call
                // returned, since every exception path returns first.
                ValidateLoginResponse validateLoginResponse = new ValidateLoginResponse();
                // 0 means no exception; 1, 2 and 3 mark unauthorized, forbidden and any other
                // failure, and the catch blocks must keep the specific types before Exception.
                int exception = 0;
                try
                {
                    validateLoginResponse = await synchronization.ValidateLoginAsync(credentials.Username, credentials.Password);
                    credentialCheck = validateLoginResponse.ValidCredentials ? CredentialCheckEnum.Valid : CredentialCheckEnum.Invalid;
                    // Marked true as soon as the server answers, whether it accepted or rejected
                    // the credentials.
                    validatedOnline = true;

                    if (credentialCheck == CredentialCheckEnum.Valid)
                    {
                        // Set password in credentials to allow online validation only once per credentials check
                        await CredentialsListFactory.UpdateUserPasswordAsync(credentials.Username, credentials.Password);
                    }
                }
                catch (UnauthorizedException ex)
                {
                    exc = ex;
                    exception = 1;
                }
                catch (ForbiddenException ex)
                {
                    exc = ex;
                    exception = 2;
                }
                catch (Exception ex)
                {
                    // Any other failure yields Error without changing the terminal validation.
                    exc = ex;
                    exception = 3;
                }
                switch (exception)
                {
                    case 1:
                        // An unauthorized response counts as invalid credentials; validatedOnline
                        // stays false if ValidateLoginAsync itself threw, and is true if the
                        // exception came later.
                        UnauthorizedException unauthorizedException = (UnauthorizedException)exc;
                        await LoggingManager.Instance.ErrorAsync(unauthorizedException);
                        return new ValidateCredentialsResult(CredentialCheckEnum.Invalid, terminalValidation, validatedOnline);
                    case 2:
                        ForbiddenException forbiddenException = (ForbiddenException)exc;
                        await LoggingManager.Instance.ErrorAsync(forbiddenException);
                        // The terminal is set to Invalid through the validation service, and the
                        // result reports Forbidden, Invalid terminal validation and
                        // ValidatedOnline true.
                        await TerminalValidationService.SetTerminalValidationAsync(TerminalValidationEnum.Invalid, this);
                        return new ValidateCredentialsResult(CredentialCheckEnum.Forbidden, TerminalValidationEnum.Invalid, true);

                    case 3:
                        Exception ex = (Exception)exc;
                        await LoggingManager.Instance.ErrorAsync(ex);
                        return new ValidateCredentialsResult(CredentialCheckEnum.Error, terminalValidation, validatedOnline);

                    default:
                        // After the server answers, the terminal must pass validation against that
                        // response; on failure, Forbidden is returned with the terminal status the
                        // server sent.
                        if (!await TerminalValidationService.ValidateTerminalAsync(validateLoginResponse, credentials.Username))
                        {
                            return new ValidateCredentialsResult(CredentialCheckEnum.Forbidden, validateLoginResponse.TerminalValidation, validatedOnline);
                        }

                        // A version result other than Validated, for example ForceUpdate, is
                        // returned with the credential status from the server, so LoginUserAsync
                        // sees both.
                        var val = await TerminalValidationService.ValidateVersionAsync();
                        if (val != TerminalValidationEnum.Validated)
                        {
                            return new ValidateCredentialsResult(credentialCheck, val, validatedOnline);
                        }
                        break;
                }
            }

            // Reached when no online check was needed or all online checks passed; the terminal
            // validation reported is then Validated.
            return new ValidateCredentialsResult(credentialCheck, terminalValidation, validatedOnline);
        }

        /// <summary>
        /// Downloads reference data for the user, optionally wiping all sync data first, records
        /// the attempt as a sync operation and returns the result stored under All.
        /// </summary>
        private async Task<SyncResultEnum> GetReferenceDataAsync(string userID, string franchiseID, string password, bool userResetSync, bool clearTables)
        {
            if (clearTables)
            {
                // Clearing runs before the request is built, so the reference sync starts from
                // emptied tables.
                await SyncReset.ResetAsync(SyncTypeEnum.All, userID);
            }

            var request = GetReferenceDataRequest(franchiseID, userID, password);
            var synchronization = await Synchronization.Instance;
            var syncResult = new SyncResultsList();

            // The single reference sync result is stored under All, the key read by both the
            // recorded operation and the return value.
            syncResult[SyncTypeEnum.All] = await synchronization.SynchronizeReferenceAsync(request, clearTables).ConfigureAwait(false);

            // The recorded sync operation receives clearTables and the inverse of userResetSync as
            // its flags.
            await MobileOperationsList.Instance.AddSyncOperationAsync(syncResult, clearTables, !userResetSync, false, true);

            return syncResult[SyncTypeEnum.All].Result;
        }

        private ReferenceDataRequest GetReferenceDataRequest(string franchiseId, string userId, string password)
        {
            // The request is keyed by franchise ID followed by user ID, which rebuilds the
            // ten-character username, and both IDs are then also set on the request.
            ReferenceDataRequest result = SyncRequests.Instance.GetRequest<ReferenceDataRequest>(franchiseId + userId, password);

            result.UserID = userId;
            result.FranchiseID = franchiseId;

            return result;
        }

        /// <summary>
        /// Returns the registration task for the caller to await, or a completed task when
        /// Preferences throws NotImplementedInReferenceAssemblyException; only exceptions raised
        /// synchronously are caught here, not those from the awaited registration.
        /// </summary>
        private Task ConfigurePushNotificationsAsync(Synchronization synchronization)
        {
            try
            {
                // With no stored Firebase ID, the string.Empty default is still passed on to the
                // registration.
                var firebaseId = Preferences.Get(BusinessConstants.FirebaseIdPreferencesKey, string.Empty);

                return synchronization.RegisterForPushAsync(firebaseId);
            }
            catch (NotImplementedInReferenceAssemblyException)
            {
                // Preferences are not available on this platform
            }

            return Task.FromResult(true);
        }

        /// <summary>
        /// Create the log operation with the needed information
        /// </summary>
        private async Task CreateSessionInitializedMobileOperation(bool resetSync, IGeneralConfiguration generalConfiguration)
        {
            // The current server channel's URL goes into the Information field of the session
            // operation.
            var url = (await generalConfiguration.GetCurrentServerChannelAsync()).URL;

            var model = new MobileOperationSessionInitializedModel()
            {
                User = User.Username,
                ResetSync = resetSync,
                Information = url
            };

            await MobileOperationsFactory.ProcessOperationAsync(Business.Entities.Sync.OperationTypeEnum.SessionInitialized, model);
        }

        /// <summary>
        /// Records a SessionEnded operation, then stops GPS, the notifications monitor, barcode
        /// providers and synchronization before clearing UserLoggedIn; User keeps its values.
        /// </summary>
        public async Task LogoffUserAsync(IGeneralConfiguration generalConfiguration, IBarcodeReader barcodeReader,
            IBluetoothManager bluetoothManager, bool waitForSynchronization = true)
        {
            ICredentialsList credentialsList = await CredentialsListFactory.LoadAndGetInstanceAsync();
            var synchronization = await Synchronization.Instance;

            // Create the log operation with the needed information
            if (credentialsList.ContainsKey(User.Username))
            {
                // SessionEnded is only recorded for a username still present in the credentials
                // list, and Memory is sent empty.
                var model = new MobileOperationSessionEndedModel()
                {
                    User = User.Username,
                    Memory = ""
                };

                await MobileOperationsFactory.ProcessOperationAsync<MobileOperationSessionEndedModel>(Business.Entities.Sync.OperationTypeEnum.SessionEnded, model);
            }

            // Stop GPS
            await GpsManager.StopAsync();
            NotificationsMonitor.Instance.Stop();

            // Disable barcode providers
            await generalConfiguration.ConfigureBarcodeProvidersOnLogoffAsync();

            // waitForSynchronization is passed to StopAsync, so callers choose whether logoff
            // waits for a running sync.
            await synchronization.StopAsync(waitForSynchronization).ConfigureAwait(false);

            // Cleared only after synchronization has stopped; if any earlier step throws,
            // UserLoggedIn stays true.
            UserLoggedIn = false;
            // General configuration is reinitialized with this instance, which is now logged off.
            await generalConfiguration.InitializeAsync(barcodeReader, bluetoothManager, this);
        }

        /// <summary>
        /// Stores a user built from the username in configuration, without a profile, and leaves
        /// User and UserLoggedIn unchanged; a username that is not ten characters long is stored
        /// with empty IDs.
        /// </summary>
        public async Task SetCurrentUserAsync(string username)
        {
            Tuple<string, string> userAndFranchise = GetUserAndFranchise(username);

            var user = new UserInfo()
            {
                StoreID = userAndFranchise.Item2,
                UserID = userAndFranchise.Item1,
                Username = username
            };

            await (await GetConfigServiceAsync()).SetUserAsync(user);
        }

        /// <summary>
        /// Tries to login the last user
        /// </summary>
        public async Task<bool> TryLoginLastUserAsync(IGeneralConfiguration generalConfiguration, IAsyncLoadableFactory<IProfileParametersList> profileParametersListFactory)
        {
            MethodLog logMethod = new MethodLog("LoggedUser.TryLoginLastUser", "", LogCategoryEnum.GeneralBusiness);
            await logMethod.LogEnterAsync();

            // An existing login counts as success without calling LoginUserAsync again.
            if (UserLoggedIn)
            {
                await logMethod.LogExitAsync("User already logged in");
                return true;
            }

            bool loginSucessfull = false;
            Exception loginEx = null;
            try
            {
                await logMethod.LogPointAsync("Getting last user");

                var lastUserInfo = await GetLastUserAsync();

                await logMethod.LogPointAsync($"Login user: {lastUserInfo.Item1}");

                // Logs in with the stored password and no reset sync, so all validation and
                // reference data rules of LoginUserAsync still apply.
                var credentialCheck = await LoginUserAsync(new Credentials
                {
                    Username = lastUserInfo.Item1,
                    Password = lastUserInfo.Item2
                }, false, generalConfiguration, profileParametersListFactory);

                await logMethod.LogPointAsync($"Login user result: {credentialCheck.Item1.ToString("G")}");

                // Only a Valid status counts as success; every other status and any exception give
                // false.
                loginSucessfull = credentialCheck.Item1 == CredentialCheckEnum.Valid;
            }
            catch (Exception ex)
            {
                // Exceptions, including the InvalidOperationException from GetLastUserAsync when
                // no usable last user exists, are kept and logged below rather than thrown.
                loginEx = ex;
            }

            if (loginEx != null)
            {
                await logMethod.LogErrorAsync(loginEx);
                // Besides the log entry, the failure is recorded as an application error
                // operation.
                await MobileOperationsList.Instance.AddApplicationErrorOperationAsync(loginEx, false);
            }

            await logMethod.LogExitAsync();
            return loginSucessfull;
        }

        public bool CompareToCurrentUser(string userID, string franchiseID)
        {
            // Null or empty arguments never match, whatever the login state.
            if (userID.IsNullOrEmpty() || franchiseID.IsNullOrEmpty())
            {
                return false;
            }

            if (!UserLoggedIn)
            {
                return false;
            }

            // Surrounding spaces are ignored on both sides; for example, user 12345 with franchise
            // ABCDE matches the arguments ' 12345' and 'ABCDE '.
            return User.UserID.Trim() == userID.Trim() && User.StoreID.Trim() == franchiseID.Trim();
        }

        /// <summary>
        /// Tries to login the last user without sync in login with existing credentials or application settings just initialized 
        /// </summary>
        public async Task TryQuickLoginAsync(IGeneralConfiguration generalConfiguration)
        {
            MethodLog logMethod = new MethodLog("LoggedUser.TryQuickLoginAsync", "", LogCategoryEnum.GeneralBusiness);

            // Loaded outside the try block, so a failure here propagates to the caller instead of
            // being logged.
            ICredentialsList credentialsList = await CredentialsListFactory.LoadAndGetInstanceAsync();

            try
            {
                await logMethod.LogPointAsync($"User exists? {User != null}");

                await logMethod.LogPointAsync("GetLastUser");
                var lastUserInfo = await GetLastUserAsync();

                // The profile is read from the stored credentials; this path makes no credential,
                // version or exclusion check.
                Credentials credentials = new Credentials()
                {
                    Username = lastUserInfo.Item1,
                    Password = lastUserInfo.Item2,
                    Profile = credentialsList[lastUserInfo.Item1].Profile
                };

                Tuple<string, string> userAndFranchise = GetUserAndFranchise(credentials.Username);

                await logMethod.LogPointAsync("OnUserLogin");
                // Starts the session as the same user with no reset, so the stored ordering and
                // notification counters are kept unless no order is stored yet.
                await OnUserLoginAsync(credentials, false, userAndFranchise.Item1, userAndFranchise.Item2, false, generalConfiguration);
            }
            catch (Exception ex)
            {
                // Any failure inside the try block, including a missing last user, is only logged;
                // UserLoggedIn is unchanged if the failure happens before OnUserLoginAsync sets
                // it.
                await logMethod.LogErrorAsync(ex);
            }
        }

        /// <summary>
        /// Get last user without sync in login with existing credentials or application settings just initialized
        /// </summary>
        private async Task<Tuple<string, string>> GetLastUserAsync()
        {
            var lastUser = (await GetConfigServiceAsync()).GetLastUser();

            ICredentialsList credentialsList = await CredentialsListFactory.LoadAndGetInstanceAsync();

            // Both a missing last user and one absent from the credentials list throw, so callers
            // must handle InvalidOperationException.
            if (string.IsNullOrEmpty(lastUser) || !credentialsList.ContainsKey(lastUser))
            {
                throw new InvalidOperationException($"The user '{lastUser}' is invalid or does not exist in the database");
            }

            var password = credentialsList[lastUser].Password;

            return new Tuple<string, string>(lastUser, password);
        }

        private Tuple<string, string> GetUserAndFranchise(string username)
        {
            // Only exactly ten characters are split; shorter, longer, null or empty names give two
            // empty strings.
            if (username.IsNullOrEmpty() || username.Length != 10)
            {
                return new Tuple<string, string>("", "");
            }

            // Characters 5 to 9 form the user ID and 0 to 4 the franchise ID; ABCDE12345 gives
            // user 12345 and franchise ABCDE, returned in that order.
            string userID = username.Substring(5);
            string franchiseID = username.Substring(0, 5);

            return new Tuple<string, string>(userID, franchiseID);
        }

        /// <summary>
        /// Reads the user last stored in configuration, regardless of login state, and maps its
        /// stored profile through ProfileParametersList.GetProfileKey before returning it.
        /// </summary>
        public async Task<UserInfo> PreviousUserAsync()
        {
            var config = await GetConfigServiceAsync();
            var user = config.GetUser();

            user.Profile = ProfileParametersList.GetProfileKey(user.Profile);

            return user;
        }

        /// <summary>
        /// Gets the configuration service
        /// </summary>
        private Task<IConfigurationService> GetConfigServiceAsync()
        {
            // Fetched anew on each call; several methods await it more than once in a row.
            return ConfigServiceLoader.GetConfigurationServiceAsync();
        }

        private async Task OnExcludedIdsChangedAsync(NotificationCollectionChangedMessage msg)
        {
            var userIdsExcludedParam = ParametersEnum.UserIdsExcluded.ToString();

            // Only a change entry whose ID is the parameter's name matters, and removing the
            // parameter blocks no one.
            ListItemChange excludedIdsChange = msg.Changes.FirstOrDefault(f => f.ID == userIdsExcludedParam);
            if (excludedIdsChange == null
                || excludedIdsChange.Operation == ListItemOperationEnum.Remove)
            {
                return;
            }

            // The parameter defaults to an empty string when missing, and the list is split on
            // semicolons as in LoginUserAsync.
            List<string> excludedIdsList = (await ParametersManagerFactory.GetParamAsync<string>(ParametersEnum.UserIdsExcluded, "")).Split(';').ToList();
            string currentId = User.UserID;

            // The check is skipped while UserID is still empty. The handler does not log the user
            // out itself; it publishes an unauthorized-user message whose localized text is
            // formatted with the ID.
            if (!string.IsNullOrEmpty(currentId)
                && excludedIdsList.Contains(currentId))
            {
                string message = string.Format(TextSource.GetText("Message_Error_UserExcluded"), currentId);

                await NotificationService.PublishAsync(new NotificationUnauthorizedUserMessage(message));
            }
        }
        private async Task OnCredentialsChangedAsync(NotificationCollectionChangedMessage msg)
        {
            // Changes are matched by full username, not by user ID, and a message without a change
            // list is ignored.
            ListItemChange currentUserChange = msg.Changes?.FirstOrDefault(lc => lc.ID == User.Username);
            if (currentUserChange == null)
            {
                return;
            }
            Credentials credentials = await CredentialsListFactory.GetCredentialsAsync(User.Username);
            // Only a Modify with a different profile updates User.Profile in place; other fields
            // and other operations are left alone.
            if (currentUserChange.Operation == ListItemOperationEnum.Modify
                && credentials.Profile != User.Profile)
            {
                User.Profile = credentials.Profile;
            }
        }


        /// <summary>
        /// Carries the outcome of ValidateCredentialsAsync to LoginUserAsync; only
        /// TerminalValidation can be set from outside, so the later version check can overwrite it.
        /// </summary>
        private class ValidateCredentialsResult
        {
            public CredentialCheckEnum CredentialChek { get; private set; }
            public TerminalValidationEnum TerminalValidation { get; internal set; }
            /// <summary>
            /// Tells LoginUserAsync that the server answered during this login, which forces a
            /// reference data download when the credentials are valid.
            /// </summary>
            public bool ValidatedOnline { get; private set; }

            public ValidateCredentialsResult(CredentialCheckEnum credentialCheck, TerminalValidationEnum terminalValidation, bool validatedOnline)
            {
                CredentialChek = credentialCheck;
                TerminalValidation = terminalValidation;
                ValidatedOnline = validatedOnline;
            }

            /// <summary>
            /// Drops ValidatedOnline, which only LoginUserAsync uses.
            /// </summary>
            public Tuple<CredentialCheckEnum, TerminalValidationEnum> ToTuple() => new Tuple<CredentialCheckEnum, TerminalValidationEnum>(CredentialChek, TerminalValidation);
        }
    }
}
