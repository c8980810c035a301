using System.Linq;
using System.Threading.Tasks;
using MvvmCross;
using PelviDor.Mobile.Application.ViewModels;
using PelviDor.Mobile.Libraries.Interfaces.UserManagement;
using Xunit;

namespace Application.Tests
{
    public class LoginTests
    {
        [Fact]
        public async Task TheCourierSignsInAgainstTheServerAndReachesTheMainScreen()
        {
            await Courier.SignedInAsync();

            var loggedUser = Mvx.IoCProvider.Resolve<ILoggedUser>();
            Assert.True(loggedUser.UserLoggedIn);
            Assert.Equal(("0010100042", "00042", "00101"), (loggedUser.User.Username, loggedUser.User.UserID, loggedUser.User.StoreID));
        }

        [Fact]
        public async Task AnEmptyUserIsRefusedWithoutSigningIn()
        {
            var login = await AppHost.StartToLoginAsync();
            var shown = AppHost.Screens.Shown.Count;

            Courier.SignIn(login, "", "ruta42");

            await Courier.WaitForNotificationAsync(login.TextSource.GetText("Message_Error_Login_EmptyCredentials"));
            Assert.DoesNotContain(AppHost.Screens.Shown.Skip(shown), s => s is MainViewModel);
        }
    }
}
