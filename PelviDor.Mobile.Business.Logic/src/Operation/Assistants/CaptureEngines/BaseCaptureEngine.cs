/*
 * Provides the shared frame for capture engines. CaptureAsync stores the caller's callbacks, fills
 * in defaults for a missing cancel or error callback, then passes control to the subclass's
 * DoCaptureAsync, and subclasses reach the stored callbacks through the protected properties. The
 * media picker, notification service and text source are resolved from the IoC container on first
 * use and then cached. UITestCapture passes icon bytes to UITestDoCapture instead and replaces
 * only the result callback.
 */
using System;
using System.Threading.Tasks;
using JalvaNex.Plugins.Media.Core;
using JalvaNex.Plugins.Notification;
using JalvaNex.Plugins.Notification.Messages;
using JalvaNex.Plugins.Notification.Messages.OneWay;
using PelviDor.Mobile.Business.Entities.Operation.Assistants;
using PelviDor.Mobile.Business.Entities.Operation.Assistants.CaptureEngines;
using PelviDor.Mobile.Libraries.Logging;
using MvvmCross;
using MvvmCross.Localization;
using MvvmCross.Logging;

namespace PelviDor.Mobile.Business.Logic.Operation.Assistants.CaptureEngines
{
    public abstract class BaseCaptureEngine : ICaptureEngine
    {
        private IMediaPicker _mediaPicker;
        private INotificationService _notificationManager;
        private IMvxLanguageBinder _textSource;

        protected Action<CaptureEngineResult> OnCaptureAction { get; set; }
        protected Action<Exception> OnCaptureError { get; set; }
        protected Action OnCaptureCancelled { get; set; }
        /// <summary>
        /// Resolved on first access and then reused for the life of the engine.
        /// </summary>
        protected IMediaPicker MediaPicker => _mediaPicker ?? (_mediaPicker = Mvx.IoCProvider.Resolve<IMediaPicker>());
        protected INotificationService NotificationManager =>
            _notificationManager ?? (_notificationManager = Mvx.IoCProvider.Resolve<INotificationService>());
        protected IMvxLanguageBinder TextSource => _textSource ?? (_textSource = Mvx.IoCProvider.Resolve<IMvxLanguageBinder>());

        public abstract AssistantCaptureAppEnum AssistantCaptureApp { get; }

        public async Task CaptureAsync(Action<CaptureEngineResult> onCaptureAction, Action<Exception> onCaptureError = null, Action onCaptureCancelled = null)
        {
            if (onCaptureAction is null)
            {
                throw new ArgumentNullException("onCaptureAction");
            }

            OnCaptureAction = onCaptureAction;

            // The default cancel handler only logs and does not await the log call.
            OnCaptureCancelled = onCaptureCancelled ?? new Action(() =>
            {
                _ =  LoggingManager.Instance.InfoAsync("Capture photo was canceled");
            });

            // The default error handler is an async lambda used as an Action. Whoever invokes it
            // does not wait for the logging and the user notification to finish.
            OnCaptureError = onCaptureError ?? new Action<Exception>(async (ex) =>
            {
                MvxLog.Instance.Log(MvxLogLevel.Error, () => this.GetType().Name + ".OnCaptureError - " + ex.ToString());
                await LoggingManager.Instance.ErrorAsync(ex, this.GetType().Name + ".OnCaptureError").ConfigureAwait(continueOnCapturedContext: false);
                await NotificationManager.DelayedPublishAsync(new NotificationGenericMessage(this,
                                                                                             TextSource.GetText("Message_Error_UnexpectedTryAgain"),
                                                                                             NotificationModeEnum.OK,
                                                                                             NotificationSeverityEnum.Info),
                                                              channel: "DEFAULT", forceMessage: true
                ).ConfigureAwait(continueOnCapturedContext: false);
            });

            // The callbacks must be stored before this call, because the subclass reads them
            // during the capture.
            await DoCaptureAsync().ConfigureAwait(continueOnCapturedContext: false);
        }

        /// <summary>
        /// Only the result callback is replaced; the error and cancel callbacks keep whatever an
        /// earlier CaptureAsync stored.
        /// </summary>
        public void UITestCapture(Action<CaptureEngineResult> onCaptureAction, byte[] iconBytes, Action<Exception> onCaptureError = null, Action onCaptureCancelled = null)
        {
            if (onCaptureAction is null)
            {
                throw new ArgumentNullException("onCaptureAction");
            }

            OnCaptureAction = onCaptureAction;

            UITestDoCapture(iconBytes);
        }

        protected abstract Task DoCaptureAsync();

        protected abstract void UITestDoCapture(byte[] iconBytes);
    }
}
