/*
 * Return pickings screen in the host's nav container. It answers generic two-way questions for the
 * return pickings context with a simple selection dialog, and sends cancel messages to the
 * inherited handler.
 */
using Android.OS;
using Android.Views;
using PelviDor.Mobile.Application.Droid.Views.Base;
using PelviDor.Mobile.Application.ViewModels;
using PelviDor.Mobile.Presentation.Logic.Common;
using PelviDor.Mobile.Presentation.Logic.Common.Notifications;
using JalvaNex.Plugins.Notification.Messages.TwoWay.Question;
using JalvaNex.Plugins.Notification.Messages.TwoWay.Result;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace PelviDor.Mobile.Application.Droid.Views
{
    [MvxFragmentPresentation(typeof(HostViewModel), Resource.Id.nav_container, true)]
    public class ReturnPickingsView : PelviDorHostedFragmentView<ReturnPickingsViewModel>
    {
        protected override void SubscribeMessageEvents()
        {
            base.SubscribeMessageEvents();

            SubscribeEvent<NotificationCancelMessage>(OnCancelAsync, PresentationContainer.ReturnPickings.Context);

            SubscribeEvent<NotificationGenericQuestionMessage, NotificationGenericQuestionResult>(OnQuestionAsync, PresentationContainer.ReturnPickings.Context);
        }

        private async Task<NotificationGenericQuestionResult> OnQuestionAsync(NotificationGenericQuestionMessage arg)
        {
            // Starts at -1 so that a null message yields the second answer without showing a
            // dialog.
            int? response = -1;

            if (arg != null)
            {
                List<string> items = new List<string>();

                // Only YesNo and OkCancel add labels. Any other answer group leaves the list empty
                // but still shows the dialog.
                switch (arg.PossibleAnswers)
                {
                    case NotificationTwoWayAnswersGroupEnum.YesNo:
                        items.Add(TypedViewModel.TextSource.GetText("Label_Button_Yes"));
                        items.Add(TypedViewModel.TextSource.GetText("Label_Button_No"));
                        break;

                    case NotificationTwoWayAnswersGroupEnum.OkCancel:
                        items.Add(TypedViewModel.TextSource.GetText("Label_Button_Ok"));
                        items.Add(TypedViewModel.TextSource.GetText("Label_Button_Cancel"));
                        break;

                }

                // The awaited value is compared with 0 below, which matches the position of the
                // first label added, Yes or Ok.
                response = await ShowSimpleSelectionDialogAsync(arg.Question, items);
            }

            // Only exactly 0 gives AFirstLeft, while 1, -1 or null all give BSecondRight. For
            // example, picking Ok in an OkCancel question returns 0, which maps to AFirstLeft.
            return new NotificationGenericQuestionResult(response == 0 ? NotificationTwoWayAnswersEnum.AFirstLeft : NotificationTwoWayAnswersEnum.BSecondRight);
        }
    }
}
