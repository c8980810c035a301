using System;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross;
using MvvmCross.Localization;
using PelviDor.Mobile.Application.ViewModels;
using Xunit;

namespace Application.Tests
{
    public class AppStartTests
    {
        [Fact]
        public async Task AppInitializesWithItsTextsAndStartsOnTheInitializationScreen()
        {
            await AppHost.StartToLoginAsync();

            Assert.False(string.IsNullOrEmpty(Mvx.IoCProvider.Resolve<IMvxLanguageBinder>().GetText("Common_Continue")));
            Assert.IsType<InitializationViewModel>(AppHost.Screens.Shown.First());
        }
    }
}
