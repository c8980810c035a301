/*
 * Drives the ServicePreCheckList screen: it supplies localized title and subtitle text and, on
 * submit, publishes a Concluded notification.
 */
namespace PelviDor.Mobile.Presentation.Logic.Views.CheckList
{
    /// <summary>
    /// Presentation layer for Assistant ServicePreCheckList screen
    /// </summary>
    public class ServicePreCheckListPresentation : PelviDor.Mobile.Presentation.Logic.Common.Assistants.ServiceAssistantsPresentation
    {
        #region Constructors

        /// <summary>
        /// Binds the base presentation to the ServicePreCheckList screen; the context passed here
        /// is reused as the notification target on submit.
        /// </summary>
        public ServicePreCheckListPresentation(string context) : base(context, Business.Entities.Operation.Assistants.ScreenEnum.ServicePreCheckList)
        {
        }

        #endregion

        #region Methods

        public string GetTitle()
        {
            // The localized text is used as a format string whose first placeholder takes the
            // current service type name.
            return string.Format(this.TextSource.GetText("Label_Page_Title_PreAssistantChecklist"), this.CurrentServiceTypeName);
        }

        public string GetSubTitle()
        {
            return this.TextSource.GetText("Label_Page_SubTitle_AssistantChecklist");
        }

        #endregion

        #region Overrides

        protected override System.Threading.Tasks.Task DoSubmitAsync(params object[] parameters)
        {
            // Submitting only publishes a Concluded message with this instance as sender.
            return this.NotificationService.PublishAsync(
                new PelviDor.Mobile.Presentation.Logic.Common.Notifications.NotificationSubmitMessage(this, PelviDor.Mobile.Presentation.Logic.Common.Notifications.SubmitResultEnum.Concluded),
                this.Context);
        }

        #endregion
    }
}
