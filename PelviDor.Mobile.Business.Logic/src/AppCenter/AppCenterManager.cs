/*
 * Connects the app to App Center. InitializeAsync starts Analytics, Crashes and Distribute with
 * the channel's key and wires the Distribute callbacks. From then on, each release offered is
 * shown to the user through notification messages and answered as update or postpone according to
 * the configured update window. CheckForUpdateAsync runs a manual check whose no-update outcome is
 * reported once, through the shared _showNoUpdateMessage flag. GetReleaseDetailsAsync queries the
 * App Center HTTP API for the running version's release using parameter-built URIs. Distribute's
 * enabled state is reapplied from a parameter at initialisation, after manual checks and when that
 * parameter changes.
 */
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Microsoft.AppCenter.Distribute;
using PelviDor.Mobile.Business.Entities.AppCenter;
using PelviDor.Mobile.Business.Entities.Common;
using PelviDor.Mobile.Business.Entities.Configuration;
using PelviDor.Mobile.Business.Logic.Common;
using PelviDor.Mobile.Business.Logic.Notifications;
using PelviDor.Mobile.Libraries.Interfaces.Common;
using PelviDor.Mobile.Libraries.Interfaces.Common.CollectionChanges;
using PelviDor.Mobile.Libraries.Logging;
using PelviDor.Mobile.Libraries.Utilities;
using JalvaNex.Libraries.Core.Services.LanguageBinder;
using JalvaNex.Libraries.Utilities.Results;
using JalvaNex.Plugins.Device.Core;
using JalvaNex.Plugins.Notification;
using JalvaNex.Plugins.Notification.Core;
using JalvaNex.Plugins.Notification.Messages;
using MvvmCross;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace PelviDor.Mobile.Business.Logic.AppCenter
{
    public class AppCenterManager : IAppCenterManager
    {
        #region Private fields

        /// <summary>
        /// Created on first use by GetHttpClientAsync and reused for every later request.
        /// </summary>
        private HttpClient _httpClient;
        private SubscriptionToken _token;

        /// <summary>
        /// Set only by CheckForUpdateAsync and cleared by the next no-release callback, so the
        /// no-updates message appears for manual checks only.
        /// </summary>
        private bool _showNoUpdateMessage;

        private string _lastApiKey = "";

        #endregion Private fields

        #region Constructors

        public AppCenterManager(IAppInfo appInfo,
            IDevice device,
            IAsyncLoadableFactory<IParametersManager> parametersManagerFactory,
            INotificationService notificationService)
        {
            AppInfo = appInfo ?? throw new ArgumentNullException(nameof(appInfo));
            Device = device ?? throw new ArgumentNullException(nameof(device));
            ParametersManagerFactory = parametersManagerFactory ?? throw new ArgumentNullException(nameof(parametersManagerFactory));
            NotificationService = notificationService ?? throw new ArgumentNullException(nameof(notificationService));

            // Subscribes to collection-change messages filtered by the distribute-enabled
            // parameter's name. Each such message reapplies that parameter to Distribute, and the
            // token is kept in a field.
            _token = NotificationService.Subscribe<NotificationCollectionChangedMessage>(OnDistributeEnabledParameterChangedAsync, ParametersEnum.OptimiseAppCenterDistributeEnabled.ToString());
        }

        #endregion Constructors

        #region Protected properties

        protected IAppInfo AppInfo { get; }
        protected IDevice Device { get; }
        protected IAsyncLoadableFactory<IParametersManager> ParametersManagerFactory { get; }
        protected INotificationService NotificationService { get; }
        protected JalvaNex.Libraries.Core.Services.LanguageBinder.ITextLanguageBinder TextSource
        {
            // Resolved from the MvvmCross container on every access rather than injected.
            get { return Mvx.IoCProvider.Resolve<ITextLanguageBinder>(); }
        }
        protected INotificationService NotificationManager
        {
            // Also resolved on each access. The update and no-update notifications go through this
            // instance, not through the injected NotificationService.
            get { return Mvx.IoCProvider.Resolve<INotificationService>(); }
        }

        #endregion Protected properties

        #region IAppCenterManager members

        public async Task InitializeAsync(ServerChannelInfo serverChannel)
        {
            var apiKey = serverChannel.ApiKey;

            // The SDK is started again only when it isn't configured yet or when the channel's key
            // differs from the one used last. Repeated calls with the same key therefore do
            // nothing, including re-registering callbacks.
            if (Microsoft.AppCenter.AppCenter.Configured && apiKey == _lastApiKey)
            {
                return;
            }

            _lastApiKey = apiKey;

            Microsoft.AppCenter.AppCenter.Start(
                apiKey,
                typeof(Analytics),
                typeof(Crashes),
                typeof(Distribute));

            Microsoft.AppCenter.AppCenter.SetUserId(Device.DeviceId);
            Microsoft.AppCenter.AppCenter.LogLevel = Microsoft.AppCenter.LogLevel.Info;

            // These handlers replace any set earlier and run whenever Distribute finds a newer
            // release or finds none.
            Distribute.ReleaseAvailable = OnNewAppReleaseAvailable;
            Distribute.NoReleaseAvailable = OnNoReleaseAvailable;

            // Distribute is started above regardless of configuration, and this call then sets it
            // enabled or disabled from the parameter.
            await SetDistributeEnabled();
        }

        private void OnNoReleaseAvailable()
        {
            if (_showNoUpdateMessage)
            {
                NotificationManager.PublishInfoNotificationAsync(TextSource.GetText("Label_Message_NoUpdates"), NotificationModeEnum.Immediate);
            }

            // Reset after every no-release callback, so a later automatic check stays silent.
            _showNoUpdateMessage = false;
        }

        private bool OnNewAppReleaseAvailable(ReleaseDetails releaseDetails)
        {
            // The user dialogue runs on a background task, so the callback can return at once.
            // Distribute waits for NotifyUpdateAction, called from inside this task.
            Task.Run(async () =>
            {
                var updateParameter = await ParametersManagerFactory.GetAppUpdateParameterAsync();
                var currentDate = DateTimeExtensions.GetCurrentDateTime(DateTime.Now);

                // Before StartDate nothing is published and no update action is reported, so the
                // release offer is left unanswered.
                if (currentDate >= updateParameter.StartDate)
                {
                    // From EndDate on, the update is forced: the message is created with false,
                    // and the only outcome besides viewing notes is Update.
                    if (currentDate >= updateParameter.EndDate)
                    {
                        var result = await NotificationManager.PublishAsync<NotificationUpdateResultMessage>(new NotificationUpdateMessage(this, false)
                        {
                            ShortVersion = $"{releaseDetails.ShortVersion} ({releaseDetails.Version})",
                            VersionInfoURL = releaseDetails.ReleaseNotesUrl.AbsoluteUri
                        });

                        if (result.ShowNotes)
                        {
                            // If the user chose to view release notes, no update action is
                            // reported for this offer.
                            return;
                        }

                        Distribute.NotifyUpdateAction(UpdateAction.Update);
                    }
                    else
                    {
                        // Between StartDate and EndDate the message is created with true, and the
                        // user's answer becomes Update or Postpone below.
                        var result = await NotificationManager.PublishAsync<NotificationUpdateResultMessage>(new NotificationUpdateMessage(this, true)
                        {
                            ShortVersion = $"{releaseDetails.ShortVersion} ({releaseDetails.Version})",
                            VersionInfoURL = releaseDetails.ReleaseNotesUrl.AbsoluteUri
                        });

                        if (result.ShowNotes)
                        {
                            return;
                        }

                        if (result.ExecuteUpdate)
                        {
                            Distribute.NotifyUpdateAction(UpdateAction.Update);
                        }
                        else
                        {
                            Distribute.NotifyUpdateAction(UpdateAction.Postpone);
                        }
                    }
                }
            });

            // Returning true tells Distribute that the app shows its own update UI, so the SDK's
            // default dialog is not shown.
            return true;
        }

        public async Task CheckForUpdateAsync()
        {
            // Distribute is switched off and on before the check is triggered.
            await Distribute.SetEnabledAsync(false);
            await Distribute.SetEnabledAsync(true);

            // Set before CheckForUpdate, so a no-release answer to this check shows the no-updates
            // message.
            _showNoUpdateMessage = true;
            Distribute.CheckForUpdate();

            // Restores the parameter's setting afterwards, so if the parameter is false,
            // Distribute ends disabled after a manual check.
            await SetDistributeEnabled();
        }

        public async Task<FunctionResult<ReleaseDetailedInfo>> GetReleaseDetailsAsync()
        {
            try
            {
                await GetHttpClientAsync();

                var baseUri = await ParametersManagerFactory.GetParamAsync<string>(ParametersEnum.AppCenterBaseUri);
                var ownerName = await ParametersManagerFactory.GetParamAsync<string>(ParametersEnum.AppCenterOwnerName);
                var appName = await ParametersManagerFactory.GetParamAsync<string>(ParametersEnum.AppCenterAppName);

                // The URI templates are themselves parameters, filled by string.Format with base
                // URI, owner and app name, plus the release id for details.
                var releasesUri = await GetReleasesUriAsync(baseUri, ownerName, appName);

                var response = await _httpClient.GetAsync(releasesUri);
                if (!response.IsSuccessStatusCode)
                {
                    return FunctionResult<ReleaseDetailedInfo>.ErrorWithDetails(response.ReasonPhrase);
                }

                var releases = JsonConvert.DeserializeObject<List<ReleaseGeneralInfo>>(await response.Content.ReadAsStringAsync());
                // Picks the release whose ShortVersion equals the running AppVersion, ignoring
                // case.
                var currentRelease = releases.FirstOrDefault(r => r.ShortVersion.Equals(AppInfo.AppVersion, StringComparison.OrdinalIgnoreCase));
                if (currentRelease == null)
                {
                    // When the running version isn't among the releases, the result is a success
                    // carrying an empty ReleaseDetailedInfo rather than an error.
                    return FunctionResult<ReleaseDetailedInfo>.Success(new ReleaseDetailedInfo());
                }

                var releaseDetailsUri = await GetReleaseDetailsUriAsync(baseUri, ownerName, appName, currentRelease.Id);

                var detailsResponse = await _httpClient.GetAsync(releaseDetailsUri);
                if (!detailsResponse.IsSuccessStatusCode)
                {
                    return FunctionResult<ReleaseDetailedInfo>.ErrorWithDetails(detailsResponse.ReasonPhrase);
                }

                return FunctionResult<ReleaseDetailedInfo>.Success(JsonConvert.DeserializeObject<ReleaseDetailedInfo>(await detailsResponse.Content.ReadAsStringAsync()));
            }
            catch (Exception ex)
            {
                // Every exception, from parameters, HTTP or JSON parsing, is logged and returned
                // as an error result instead of thrown.
                await LoggingManager.Instance.ErrorAsync(ex);
                return FunctionResult<ReleaseDetailedInfo>.ErrorWithDetails(ex);
            }
        }

        #endregion IAppCenterManager members

        #region Private methods

        /// <summary>
        /// Formats the releases-URI parameter with base URI as {0}, owner as {1} and app name as
        /// {2}. A template with other indexes makes string.Format throw.
        /// </summary>
        private async Task<string> GetReleasesUriAsync(string baseUri, string owerName, string appName)
        { return string.Format(await ParametersManagerFactory.GetParamAsync<string>(ParametersEnum.AppCenterReleasesUri), baseUri, owerName, appName); }

        /// <summary>
        /// Same as above, with the release id as a fourth argument, {3}.
        /// </summary>
        private async Task<string> GetReleaseDetailsUriAsync(string baseUri, string owerName, string appName, int releaseId)
        { return 
                
                string.Format( await ParametersManagerFactory.GetParamAsync<string>(ParametersEnum.AppCenterReleaseDetailsUri), baseUri, owerName, appName, releaseId); }

        private async Task<HttpClient> GetHttpClientAsync()
        {
            if (_httpClient == null)
            {
                // The API token is read only when the client is first created, so a later change
                // to that parameter does not reach this client.
                var apiToken = await ParametersManagerFactory.GetParamAsync<string>(ParametersEnum.AppCenterApiToken);

                _httpClient = new HttpClient();
                _httpClient.DefaultRequestHeaders.Add("X-API-Token", apiToken);
            }

            return _httpClient;
        }

        private Task OnDistributeEnabledParameterChangedAsync(NotificationCollectionChangedMessage arg)
        {
            return SetDistributeEnabled();
        }

        private async Task SetDistributeEnabled()
        {
            // Reads the distribute-enabled parameter, with false as the call's second argument,
            // and applies it to Distribute.
            await Distribute.SetEnabledAsync(await ParametersManagerFactory.GetParamAsync(ParametersEnum.OptimiseAppCenterDistributeEnabled, false));
        }
        #endregion Private methods
    }
}
