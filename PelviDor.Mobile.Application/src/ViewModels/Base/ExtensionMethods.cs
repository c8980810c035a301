/*
 * Extends the shared ViewModel type with helpers for terminal validation messages, a GPS prompt
 * and notification publishing. Text and notifications come from two lazily resolved static
 * properties, so every helper shares one text binder and one notification service, both taken from
 * the MvvmCross IoC container on first use. The GPS helper uses the question prompt of the same
 * notification service and can repeat itself by recursion. The publish helpers wrap a message in a
 * generic notification and pass it to the service under a context name that defaults to "DEFAULT".
 */
using PelviDor.Mobile.Application.Core.Messages;
using PelviDor.Mobile.Business.Entities.Sync;
using PelviDor.Mobile.Libraries.Interfaces.Common;
using PelviDor.Mobile.Libraries.Interfaces.Configuration;
using JalvaNex.Libraries.Core.ViewModels;
using JalvaNex.Plugins.Notification;
using JalvaNex.Plugins.Notification.Messages;
using MvvmCross;
using MvvmCross.Localization;
using MvvmCross.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using PelviDor.Mobile.Business.Entities.Common;
using PelviDor.Mobile.Busines.Entities.Operation;
using PelviDor.Plugins.GpsStatus.Core;

namespace PelviDor.Mobile.Application.ViewModels.Base
{
    public static class ExtensionMethods
    {

        /// <summary>
        /// Resolved from the IoC container on first access, then reused from the static backing
        /// field for every later call.
        /// </summary>
        private static INotificationService NotificationManager => _notificationManager ?? (_notificationManager = Mvx.IoCProvider.Resolve<INotificationService>());
        
        private static INotificationService _notificationManager;

        /// <summary>
        /// Same lazy pattern as the notification service; every message text in this class is
        /// looked up by resource key through this binder.
        /// </summary>
        private static IMvxLanguageBinder TextSource => _textSource ?? (_textSource = Mvx.IoCProvider.Resolve<IMvxLanguageBinder>());

        private static IMvxLanguageBinder _textSource;

        /// <summary>
        /// Obté el missatge corresponent al resultat de validació del terminal.
        /// </summary>
        /// <param name="termValid">resultat de validació</param>
        /// <returns>Missatge corresponent al resultat de validació</returns>
        public static async Task<string> GetTerminalValidationMessageAsync(this ViewModel vm, TerminalValidationEnum termValid, IParametersManager parametersManager)
        {
            // Maps a validation result to user text. NotAuthorized, NotRegistered and any value
            // not listed fall through to the unauthorized message, and only NotWorkingTime reads
            // the parameters manager.
            var message = "";
            switch (termValid)
            {
                case TerminalValidationEnum.TackerVersionExpired:
                    message = TextSource.GetText("Message_Error_Common_TMAppVersionObsolete");
                    break;
                case TerminalValidationEnum.NotWorkingTime:
                    // The schedule parameter is split on '|'; with four or more parts the fourth
                    // part is used.
                    // With fewer parts the first part is shown as is.
                    var tmRange = (await parametersManager.GetTypedValueAsync<string>(ParametersEnum.TMSWorkingSchedule)).Split(new [] { '|' });
                    // For example, a schedule of 'a|b|c|d' yields 'd', while 'a|b' yields 'a'.
                    message = tmRange.Length > 3 ? tmRange[3] : tmRange[0];
                    break;
                case TerminalValidationEnum.NotAuthorized:
                case TerminalValidationEnum.NotRegistered:
                default:
                    message = TextSource.GetText("Message_Error_Common_UnAuthorizedTM");
                    break;
            }

            return message;
        }

        /// <summary>
        /// Asks the user what to do only when the GPS state is invalid, and otherwise returns at
        /// once. Every exit returns true, so the result marks that the prompt flow ended, not that
        /// GPS is valid.
        /// </summary>
        public static async Task<bool> EnsureGpsIsEnabledAsync(this ViewModel vm, IGpsManager gpsManager)
        {
            if (!gpsManager.IsGpsStateValid)
            {
                var settingsAnswer = TextSource.GetText("Label_Message_GpsNotAvailable_Settings");
                var continueAnswer = TextSource.GetText("Label_Message_GpsNotAvailable_Continue");
                var result = await NotificationManager.PublishQuestionWithCustomAnswerNotificationAsync(TextSource.GetText("Message_Info_GpsNotAvailable"), new List<string>() { settingsAnswer, continueAnswer }, "DEFAULT");
                // The chosen answer is matched by its localized text, so the two answer labels
                // must differ. A null result skips both branches and ends with true.
                if (result != null && result.SelectedAnswer == settingsAnswer)
                {
                    //In order to start GPS viewmodel must be resolved from core, but it's in android, this is why we send a message for it to set it up.
                    await NotificationManager.PublishAsync(new NotificationShowLocationSettingsMessage(vm), "DEFAULT");
                    return true;
                }

                // Choosing continue while GPS is still invalid runs the whole prompt again through
                // a recursive call. This repeats until the user picks settings, the state turns
                // valid, or no answer comes back.
                if (result != null && result.SelectedAnswer == continueAnswer && !gpsManager.IsGpsStateValid)
                {
                    return await vm.EnsureGpsIsEnabledAsync(gpsManager);
                }
            }

            return true;
        }

        #region Notifications

        /// <summary>
        /// The display mode is fixed to hide automatically and allow continuing; only the severity
        /// and the context come from the caller.
        /// </summary>
        public static Task PublishGenericBlockingNotificationAsync(this ViewModel vm, string message, NotificationSeverityEnum severity, string context = "DEFAULT")
        {
            return NotificationManager.PublishAsync(new JalvaNex.Plugins.Notification.Messages.OneWay.NotificationGenericMessage(vm, message, NotificationModeEnum.HideAutomaticallyAndAllowContinue, severity), context);
        }

        /// <summary>
        /// Passes straight through to the notification service; the view model argument is not
        /// forwarded.
        /// </summary>
        public static Task<JalvaNex.Plugins.Notification.Messages.TwoWay.Result.NotificationQuestionCustomAnswerResult> PublishQuestionWithCustomAnswerNotificationAsync(this ViewModel vm, string message, IList<string> possibleAnswers, string context = "DEFAULT")
        {
           return NotificationManager.PublishQuestionWithCustomAnswerNotificationAsync(message, possibleAnswers, context);
        }

        /// <summary>
        /// The error and info helpers both default to a persistent mode and differ only in the
        /// severity they set on the message.
        /// </summary>
        public static Task PublishErrorNotificationAsync(this ViewModel vm, string message, NotificationModeEnum mode = NotificationModeEnum.Persistent, string context = "DEFAULT")
        {
            return NotificationManager.PublishAsync(
                new JalvaNex.Plugins.Notification.Messages.OneWay.NotificationGenericMessage(vm, message, mode, NotificationSeverityEnum.Error), context);
        }

        public static Task PublishInfoNotificationAsync(this ViewModel vm, string message, NotificationModeEnum mode = NotificationModeEnum.Persistent, string context = "DEFAULT")
        {
            return NotificationManager.PublishAsync(
                new JalvaNex.Plugins.Notification.Messages.OneWay.NotificationGenericMessage(vm, message, mode, NotificationSeverityEnum.Information), context);
        }

        #endregion
    }
}
