using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using JalvaNex.Libraries.Core.Services.ApplicationContext.Model;
using JalvaNex.Libraries.Utilities.Extensions;
using JalvaNex.Plugins.Notification.Core;
using MvvmCross.ViewModels;
using PelviDor.Mobile.Application.Core.Models.ViewModelParameters;
using PelviDor.Mobile.Application.Core.Services;
using PelviDor.Mobile.Application.ViewModels.Base;
using PelviDor.Mobile.Application.ViewModels.Relay;
using PelviDor.Mobile.Business.Entities.Messaging;
using PelviDor.Mobile.Presentation.Logic.Common;
using PelviDor.Mobile.Presentation.Logic.Common.Notifications;
using PelviDor.Mobile.Presentation.Logic.Views.Relays;

namespace PelviDor.Mobile.Application.ViewModels
{
    /// <summary>
    /// Pantalla de mensajes: the internal messages received and sent, one page a message type, as
    /// the tasks screen shows the tasks.
    /// </summary>
    public class MessagesViewModel : RelayViewModel<MessagesViewModel>, IMvxViewModel<MessagesParameters>
    {
        #region --- Constructors ---

        public MessagesViewModel(IServicesFacade servicesFacade) : base(servicesFacade) { }

        #endregion

        #region IMvxViewModel implementation

        /// <summary>
        /// The page of the given message type is shown first.
        /// </summary>
        public void Prepare(MessagesParameters parameter)
        {
            InitMessageType = parameter.MessageType;
        }

        #endregion

        #region --- Base Overrides ---

        protected override SubscriptionToken SubscribeNotificationMessagesDownloadedMessage()
        {
            return NotificationManager.Subscribe<NotificationMessagesChangedMessage>(OnMessagesDownloadedAsync, PresentationContainer.InternalMessages.Context);
        }

        protected override async Task InitializeRelayAsync(MessageTypeEnum messageType)
        {
            await PresentationContainer.InternalMessages.InitializeAsync();

            var subsets = new List<MessageTypeViewModel>();
            foreach (var subset in PresentationContainer.InternalMessages.Subsets)
            {
                subsets.Add(new MessageTypeViewModel(this, subset));
            }

            InvokeOnMainThread(() =>
            {
                RelaySubsets.SafeAddRange(subsets);
                CurrentPage = RelaySubsets.FirstOrDefault(s => s.Presentation.Key == messageType);

                UpdateAvailableContextualOptionsAsync(ContextualMenuTypeEnum.Implicit);
                CurrentPageIndex = RelaySubsets.IndexOf(CurrentPage);
            });
        }

        /// <summary>
        /// The messages selected on the current page are deleted (on the device and on the
        /// server) and leave every page.
        /// </summary>
        public override Task DeleteSelectedAsync()
        {
            return DeleteAsync(key => PresentationContainer.InternalMessages.DeleteSelectedAsync(key, CurrentPage.SelectedRelays.ToList()));
        }

        /// <summary>
        /// The read messages of the current page are deleted.
        /// </summary>
        public override Task DeleteReadAsync()
        {
            return DeleteAsync(PresentationContainer.InternalMessages.DeleteReadAsync);
        }

        #endregion

        #region --- Actions Exectution ---

        /// <summary>
        /// Sends a new message while listening, on the messages' channel, to the result the
        /// presentation publishes (see <see cref="OnSubmitResultAsync"/>).
        /// </summary>
        public Task AddNewMessageAsync(NewMessagePresentation message)
        {
            return TrySubmitAsync(PresentationContainer.InternalMessages.Context, () => PresentationContainer.InternalMessages.AddNewMessageAsync(message));
        }

        /// <summary>
        /// A message refused (an empty one) is told to the driver on this screen.
        /// </summary>
        protected override async Task OnSubmitResultAsync(NotificationSubmitMessage submitMessage)
        {
            await base.OnSubmitResultAsync(submitMessage);

            if (submitMessage?.Result == SubmitResultEnum.Error)
            {
                await this.PublishErrorNotificationAsync(submitMessage.Message, context: ViewModelContext);
            }
        }

        private async Task DeleteAsync(System.Func<MessageTypeEnum, Task> delete)
        {
            if (CurrentPage == null)
            {
                return;
            }

            await DoWorkAsync(() => delete(CurrentPage.Presentation.Key), TextSource.GetText("Message_Busy_Processing"));

            UpdateAllSubsetsLists();
            UpdateAllCounters();
            await UpdateAvailableContextCommandsAsync();
        }

        /// <summary>
        /// Back returns to the main screen.
        /// </summary>
        protected override async void OnBack()
        {
            await AnalyticsManager.ToolbarItemAsync(this, "Back", await GetViewNameForAnalyticsAsync(), await GetHintForAnalyticsAsync());

            OnGoToMain();
        }

        #endregion
    }
}
