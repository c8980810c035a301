/*
 * Checks that, on the main services list, the Back key closes the open search dialog instead of
 * leaving the screen. After Back, the dialog is no longer showing and the main services view model
 * is still there. The test then logs off.
 */
using System.Threading.Tasks;
using Android.App;
using JalvaNex.Libraries.Core.Services.LanguageBinder;
using MvvmCross;
using PelviDor.Mobile.Application.ViewModels;
using PelviDor.Mobile.Presentation.Logic.Common;
using Xunit;

namespace Droid.Tests
{
    public class KeysTests
    {
        [Fact]
        public async Task BackWithTheSearchDialogOpenClosesTheDialog()
        {
            await Phone.EnsureStartedAsync();
            var texts = Mvx.IoCProvider.Resolve<ITextLanguageBinder>();
            Phone.SignIn();
            Phone.WaitFor<MainServicesViewModel>();

            // Back with the search dialog open closes the dialog, not the screen.
            Phone.Menu(texts.GetText(Constants.OPTIONBASE_SEARCH.ResourceKey));
            var search = Phone.WaitForDialog();
            // Sent while the dialog is open. If it reached the activity instead, the main list
            // would close.
            ActivityThread.Current.Back();
            Assert.False(search.IsShowing);
            // WaitFor returns the main list's view model, so a non-null result shows the screen is
            // still present.
            Assert.NotNull(Phone.WaitFor<MainServicesViewModel>());

            Phone.LogOff();
        }
    }
}
