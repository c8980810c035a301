using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using JalvaNex.Libraries.Core.Services.LanguageBinder;
using MvvmCross;
using PelviDor.Mobile.Application.ViewModels;
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Libraries.Interfaces.UserManagement;
using PelviDor.Mobile.Presentation.Logic.Common;
using Xunit;

namespace Droid.Tests
{
    public class MenuTests
    {
        [Fact]
        public async Task TheMainScreenHasItsMenuAndTheDriversMenuLeavesTheDetailsForAnAssignmentAndLogsOffOnceAsked()
        {
            await Phone.EnsureStartedAsync();
            var texts = Mvx.IoCProvider.Resolve<ITextLanguageBinder>();
            Phone.SignIn();

            Phone.WaitFor<MainServicesViewModel>();
            // The main screen hands its menu to the host, which shows the main view model's options.
            var top = ActivityThread.Current.TopActivity;
            top.InvalidateOptionsMenu();
            var search = texts.GetText(Constants.OPTIONBASE_SEARCH.ResourceKey);
            Assert.Contains(Enumerable.Range(0, top.OptionsMenu.Size()).Select(top.OptionsMenu.GetItem), i => i.TitleFormatted?.ToString() == search);

            // The driver opens a service's details.
            Phone.OpenDetails("0010100000003");

            // The home button opens the driver's main menu: the profile's options, and log off.
            top = ActivityThread.Current.TopActivity;
            top.SelectOptionsItem(new Android.Views.MenuItem(0, Android.Resource.Id.Home, 0, null));
            var host = (HostViewModel)((MvvmCross.Views.IMvxView)top).ViewModel;
            for (var waited = 0; waited < 300 && host.MainMenuOptions.Count == 0; waited++)
            {
                Android.OS.Looper.MainLooper?.RunPending();
                System.Threading.Thread.Sleep(100);
            }
            Assert.Contains(host.MainMenuOptions.SelectMany(g => g.ChildrenAsObservable), o => o.Id == "AllowAssignedDeliveriesList");

            // An assignment option opens its self-assignment, once the driver agrees to leave the
            // details; leaving the self-assignment asks again.
            host.ProcessOptionCommand.Execute("AssignDeliveries");
            var question = Phone.WaitForDialog();
            Assert.Equal(texts.GetText("Message_Question_ConfirmLooseCaptureChanges"), question.MessageText);
            question.ClickButton((int)DialogButtonType.Positive);
            Assert.Equal(ServiceAssignmentTypeEnum.AutoAssignDelivery, Phone.WaitFor<SelfAssignViewModel>().InitAssignmentType);
            ActivityThread.Current.TopActivity.SelectOptionsItem(new Android.Views.MenuItem(0, Android.Resource.Id.Home, 0, null));
            Phone.Menu(texts.GetText(Constants.OPTIONBASE_LOGOFF.ResourceKey));
            Phone.WaitForDialog().ClickButton((int)DialogButtonType.Positive);

            Phone.WaitFor<LoginViewModel>();
            Assert.False(Mvx.IoCProvider.Resolve<ILoggedUser>().UserLoggedIn);
        }
    }
}
