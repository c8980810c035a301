using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Widget;
using JalvaNex.Libraries.Core.Services.LanguageBinder;
using MvvmCross;
using PelviDor.Mobile.Application.Core.ViewModels;
using PelviDor.Mobile.Application.ViewModels;
using PelviDor.Mobile.Presentation.Logic.Common;
using Xunit;
using Resource = PelviDor.Mobile.Application.Droid.Resource;

namespace Droid.Tests
{
    public class KeysTests
    {
        [Fact]
        public async Task OneTapOnAboutsCheckForUpdatesGivesOneAnswerAndBackClosesTheSearchDialog()
        {
            await Phone.EnsureStartedAsync();
            var texts = Mvx.IoCProvider.Resolve<ITextLanguageBinder>();
            Phone.SignIn();
            Phone.WaitFor<MainServicesViewModel>();

            // Back with the search dialog open closes the dialog, not the screen.
            Phone.Menu(texts.GetText(Constants.OPTIONBASE_SEARCH.ResourceKey));
            var search = Phone.WaitForDialog();
            ActivityThread.Current.Back();
            Assert.False(search.IsShowing);
            Assert.NotNull(Phone.WaitFor<MainServicesViewModel>());

            // The label has the view's one click listener: one tap, one check, one answer.
            var top = ActivityThread.Current.TopActivity;
            top.SelectOptionsItem(new Android.Views.MenuItem(0, Android.Resource.Id.Home, 0, null));
            var host = (HostViewModel)((MvvmCross.Views.IMvxView)top).ViewModel;
            var about = texts.GetText("MainMenuItemPresentation_About_Title");
            for (var waited = 0; waited < 300 && !host.MainMenuOptions.SelectMany(g => g.ChildrenAsObservable).Any(o => o.Text == about); waited++)
            {
                Android.OS.Looper.MainLooper?.RunPending();
                System.Threading.Thread.Sleep(100);
            }
            host.ProcessOptionCommand.Execute(host.MainMenuOptions.SelectMany(g => g.ChildrenAsObservable).First(o => o.Text == about).Id);
            var viewModel = Phone.WaitFor<AboutViewModel>();
            Phone.View<TextView>(Resource.Id.TVCheckForUpdatesLabel).PerformClick();
            var answer = Phone.WaitForDialog();
            for (var waited = 0; waited < 300 && ((MvvmCross.Commands.IMvxAsyncCommand)viewModel.CheckUpdateCommand).IsRunning; waited++)
            {
                Android.OS.Looper.MainLooper?.RunPending();
                System.Threading.Thread.Sleep(100);
            }
            Assert.Single(Dialog.Open, d => d.IsShowing);
            answer.ClickButton((int)DialogButtonType.Positive);

            Phone.LogOff();
        }
    }
}
