/*
 * Backs the screen for the checklist shown after a service. It builds the page title from a
 * localized format string and the current service type name. On submit, it finishes the current
 * execution, saves that execution, and then publishes a submit notification that carries the
 * finish result.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using PelviDor.Mobile.Business.Entities.Operation.Assistants;
using PelviDor.Mobile.Business.Logic.Operation;
using PelviDor.Mobile.Presentation.Logic.Common.Assistants;
using PelviDor.Mobile.Presentation.Logic.Common.Notifications;
namespace PelviDor.Mobile.Presentation.Logic.Views.CheckList
{

    public class ServicePostCheckListPresentation : ServiceAssistantsPresentation
    {
        #region Constructors

        public ServicePostCheckListPresentation(string context) :
            base(context, ScreenEnum.ServicePostCheckList)
        {
        }

        #endregion

        #region Public Methods

        public string GetTitle()
        {
            // The localized text is used as a format string, and the current service type name
            // fills its first placeholder.
            return string.Format(this.TextSource.GetText("Label_Page_Title_PostAssistantChecklist"), this.CurrentServiceTypeName);
        }

        public string GetSubTitle()
        {
            return this.TextSource.GetText("Label_Page_SubTitle_AssistantChecklist");
        }

        #endregion

        #region Implementation

        protected override async Task DoSubmitAsync(params object[] parameters)
        {
            // The result is a pair, and its two items are later passed unchanged into the submit
            // notification.
            var result = await this.FinishExecutionAsync();

            // Saving starts only after FinishExecutionAsync has completed, and it finishes before
            // any notification is published.
            await CurrentExecution.Instance.SerializeAsync();

            await this.NotificationService.PublishAsync(new NotificationSubmitMessage(this, result.Item1, result.Item2), this.Context);
        }

        #endregion
    }
}
