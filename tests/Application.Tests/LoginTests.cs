using System.Linq;
using System.Threading.Tasks;
using PelviDor.Mobile.Application.ViewModels;
using Xunit;

namespace Application.Tests
{
    public class LoginTests
    {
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
