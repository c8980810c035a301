/*
 * Signs in on the started phone and checks that screens show texts from the language binder, not
 * raw keys, ids or type names. The screens covered are the main list's count, the driver's menu
 * groups, the operations history's and messages' page titles, the usual expressions picker and the
 * invalid-code dialog. Expected strings are built from the same resource keys and templates the
 * app uses, so the assertions hold in any language.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using JalvaNex.Libraries.Core.Services.LanguageBinder;
using MvvmCross;
using MvvmCross.Droid.Support.V7.RecyclerView;
using PelviDor.Mobile.Application.Droid;
using PelviDor.Mobile.Application.ViewModels;
using PelviDor.Mobile.Business.Entities.Common;
using PelviDor.Mobile.Business.Logic.Common;
using PelviDor.Mobile.Libraries.Interfaces.Common;
using PelviDor.Mobile.Libraries.Utilities;
using Constants = PelviDor.Mobile.Presentation.Logic.Common.Constants;
using Xunit;

namespace Droid.Tests
{
    public class TextsTests
    {
        [Fact]
        public async Task TheMainListCountsShowTheirNumbersAndTheDriversMenuItsGroupsTitles()
        {
            await Phone.EnsureStartedAsync();
            var texts = Mvx.IoCProvider.Resolve<ITextLanguageBinder>();
            Phone.SignIn();

            // The count of the selected services over the list's: "...: 0/6".
            var list = Phone.WaitFor<MainServicesViewModel>(m => m.ServiceTypes?.FirstOrDefault()?.ServicesCount > 0).ServiceTypes[0];
            // The wait polls until the count's text ends in "0/N", where N is the first service
            // type's count; nothing is selected yet, so the first number is 0.
            var counts = Phone.View<Android.Widget.TextView>(Resource.Id.selectedServicesInfo, v => v.Text?.EndsWith($"0/{list.ServicesCount}") == true);
            // For a list of 6 services, the template is filled with 0 and 6.
            Assert.Equal(string.Format(texts.GetText("LabelTemplate_Item_AllServices_Main"), 0, list.ServicesCount), counts.Text);

            // Each group of the driver's main menu has its text, not its category's name.
            var host = Phone.OpenDriversMenu();
            // A group fails if its text is empty or equals its Id; the Id is the failure message,
            // so it names the failing group.
            Assert.All(host.MainMenuOptions, g => Assert.False(string.IsNullOrEmpty(g.Text) || g.Text == g.Id, g.Id));

            // The operations history's pages have their titles, not their types' names.
            host.ProcessOptionCommand.Execute("OperationsHistory");
            var history = Phone.WaitFor<OperationsHistoryViewModel>(h => h.OperationTypes?.Count > 0);
            // Each page title must differ from its operation type key's name.
            Assert.All(history.OperationTypes, p => Assert.False(string.IsNullOrEmpty(p.PageTitle) || p.PageTitle == p.OperationType.Key.ToString(), p.PageTitle));

            Phone.LogOff();
        }

        [Fact]
        public async Task TheMessagesPagesHaveTheirTitlesAndAUsualExpressionGoesIntoTheMessage()
        {
            await Phone.EnsureStartedAsync();
            var texts = Mvx.IoCProvider.Resolve<ITextLanguageBinder>();
            Phone.SignIn();
            Phone.WaitFor<MainServicesViewModel>();

            // The route's usual expression for messages, as the reference download adds it.
            var expressions = (UsualExpressionsManager)await Mvx.IoCProvider.Resolve<IAsyncLoadableFactory<IUsualExpressionsManager>>().LoadAndGetInstanceAsync();
            var expression = new UsualExpression { RecordUID = Guid.NewGuid(), Context = UsualExpressionContextEnum.Internal.GetStringVal(), Statement = "Vuelvo en diez minutos" };
            await expressions.AddNewEntityAsync(expression);
            // The finally block takes the expression out even when an assertion fails, so later
            // tests and runs don't find it in the picker.
            try
            {
                var host = Phone.OpenDriversMenu();
                // The driver's tap, on the UI thread (where the screen's start goes on after its awaits).
                var option = host.MainMenuOptions.First(g => g.Id == "InternalMessages").ChildrenAsObservable.First().Id;
                new Android.OS.Handler(Android.OS.Looper.MainLooper).Post(() => host.ProcessOptionCommand.Execute(option));
                // Both relay pages must exist before their titles are compared with their keys'
                // names.
                var messages = Phone.WaitFor<MessagesViewModel>(m => m.RelaySubsets.Count == 2);
                Assert.All(messages.RelaySubsets, p => Assert.NotEqual(p.Presentation.Key.ToString(), p.PageTitle));

                // Usual Expressions lists them; the one picked is added to the new message.
                Phone.Menu(texts.GetText(Constants.OPTIONBASE_USUALEXPRESSIONS.ResourceKey));
                Phone.WaitFor<ListPickerViewModel>(p => p.Options?.Any(o => o.Value == expression.Statement) == true);
                // Looks the row up anew on each call. It takes the single MvxRecyclerView among
                // the top activity's content views and returns the view holder whose bound pair
                // has the expression as its value. It returns null while that row is not bound.
                Android.Support.V7.Widget.RecyclerView.ViewHolder Row() => ((Android.Views.ViewGroup)ActivityThread.Current.TopActivity.ContentView).ChildViews.OfType<MvxRecyclerView>().Single()
                    .ViewHolders.FirstOrDefault(h => h is IMvxRecyclerViewHolder row && ((KeyValuePair<string, string>)row.DataContext).Value == expression.Statement);
                // The view model wait only serves to poll until the row exists; clicking earlier
                // would find no holder.
                Phone.WaitFor<ListPickerViewModel>(p => Row() != null);
                Row().ItemView.PerformClick();
                // Picking the row puts the statement into the current page's new message body.
                messages = Phone.WaitFor<MessagesViewModel>(m => m.CurrentPage?.NewRelayBody == expression.Statement);
                messages.CurrentPage.NewRelayBody = "";
            }
            finally
            {
                await expressions.RemoveEntityAsync(expression.RecordUID);
            }

            Phone.LogOff();
        }

        [Fact]
        public async Task AnUnknownCodeOnSelfAssignmentShowsTheCode()
        {
            await Phone.EnsureStartedAsync();
            var texts = Mvx.IoCProvider.Resolve<ITextLanguageBinder>();
            Phone.SignIn();
            Phone.WaitFor<MainServicesViewModel>();

            Phone.OpenDriversMenu().ProcessOptionCommand.Execute("AssignDeliveries");
            Phone.WaitFor<SelfAssignViewModel>();
            Phone.Menu(texts.GetText(Constants.OPTIONBASE_BARCODE.ResourceKey));
            Phone.Scan("12345");

            var dialog = Phone.WaitForDialog();
            // The dialog text is the invalid-code template with the scanned code filled in.
            Assert.Equal(string.Format(texts.GetText("Label_Message_InvalidCode"), "12345"), dialog.MessageText);
            dialog.ClickButton((int)DialogButtonType.Positive);

            // Leaving the self-assignment for the log off asks first.
            Phone.OpenDriversMenu();
            Phone.Menu(texts.GetText(Constants.OPTIONBASE_LOGOFF.ResourceKey));
            // Confirming the question lets the log off go on to the login.
            Phone.WaitForDialog().ClickButton((int)DialogButtonType.Positive);
            Phone.WaitFor<LoginViewModel>();
        }
    }
}
