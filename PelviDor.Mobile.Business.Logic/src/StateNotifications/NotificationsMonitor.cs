using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using PelviDor.Mobile.Business.Entities.Common;
using PelviDor.Mobile.Business.Entities.Messaging;
using PelviDor.Mobile.Business.Logic.Common;
using PelviDor.Mobile.Business.Logic.Messaging;
using PelviDor.Mobile.Libraries.Interfaces.Common;
using PelviDor.Mobile.Libraries.Logging;
using PelviDor.Mobile.Plugins.Timer;
using MvvmCross;

namespace PelviDor.Mobile.Business.Logic.StateNotifications
{
    /// <summary>
    /// While a user is logged in, runs the state notification processors (battery, ...) every
    /// NotificationsVerifiyInterval seconds: the messages they produce are stored as self-generated
    /// messages, and their sound is played when the processor asks for it.
    /// </summary>
    public class NotificationsMonitor
    {
        #region Attributes

        /// <summary>
        /// Used when the parameter holds no interval.
        /// </summary>
        private const int DefaultIntervalSeconds = 60;

        private readonly object _timerLock = new object();
        private readonly List<NotificationProcessorBase> _processors = new List<NotificationProcessorBase>
        {
            new BatteryNotificationsProcessor()
        };

        private PelviDor.Mobile.Plugins.Timer.ITimer _timer;
        private bool _running;

        #endregion Attributes

        #region Singleton

        public static NotificationsMonitor Instance { get; } = new NotificationsMonitor();

        private NotificationsMonitor()
        {
        }

        #endregion Singleton

        #region Public methods

        /// <summary>
        /// Starts the periodic check; the first one runs at once. A started monitor is restarted.
        /// </summary>
        public async Task StartAsync()
        {
            var parametersManagerFactory = Mvx.IoCProvider.Resolve<IAsyncLoadableFactory<IParametersManager>>();
            var intervalSeconds = await parametersManagerFactory.GetParamAsync(ParametersEnum.NotificationsVerifiyInterval, 0);
            var interval = TimeSpan.FromSeconds(intervalSeconds > 0 ? intervalSeconds : DefaultIntervalSeconds);

            lock (_timerLock)
            {
                _timer?.Dispose();
                _timer = Mvx.IoCProvider.Resolve<PelviDor.Mobile.Plugins.Timer.ITimer>();
                _timer.Start(OnTimer, null, TimeSpan.Zero, interval);
            }
        }

        public void Stop()
        {
            lock (_timerLock)
            {
                _timer?.Dispose();
                _timer = null;
            }
        }

        #endregion Public methods

        #region Private methods

        /// <summary>
        /// A check still running when the next tick comes makes that tick do nothing.
        /// </summary>
        private async void OnTimer(object state)
        {
            lock (_timerLock)
            {
                if (_running)
                {
                    return;
                }
                _running = true;
            }

            try
            {
                await ProcessAsync();
            }
            catch (Exception ex)
            {
                await LoggingManager.Instance.ErrorAsync(ex, $"{nameof(NotificationsMonitor)}.{nameof(OnTimer)}");
            }
            finally
            {
                lock (_timerLock)
                {
                    _running = false;
                }
            }
        }

        private async Task ProcessAsync()
        {
            var messagesList = await MessagesList.Instance;

            foreach (var processor in _processors)
            {
                processor.ExistingSelfGeneratedMessages = await messagesList.GetMessagesAsync(MessageTypeEnum.SelfMessage);

                var messages = await processor.ProcessAsync();
                foreach (var message in messages)
                {
                    await messagesList.AddNewEntityAsync(message);
                }

                if (messages.Any() && processor.MustPlaySound)
                {
                    await SelfCreatedMessage.Instance.ProcessActionAsync(MessageActionsEnum.StatusChanging, messages, processor.SoundType);
                }
            }
        }

        #endregion Private methods
    }
}
