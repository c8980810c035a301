using System.Linq;
using System.Threading.Tasks;
using JalvaNex.Plugins.Barcode;
using JalvaNex.Plugins.Bluetooth.Core;
using JalvaNex.Plugins.Device.Core;
using JalvaNex.Plugins.Notification;
using MvvmCross;
using PelviDor.Mobile.Business.Entities.Sync;
using PelviDor.Mobile.Business.Entities.UserManagement;
using PelviDor.Mobile.Business.Logic.Common;
using PelviDor.Mobile.Business.Logic.Operation.Services.Lists;
using PelviDor.Mobile.Business.Logic.Sync;
using PelviDor.Mobile.Business.Logic.UserManagement;
using PelviDor.Mobile.Libraries.Interfaces.Common;
using PelviDor.Mobile.Libraries.Interfaces.Configuration;
using PelviDor.Mobile.Libraries.Interfaces.PushNotifications;
using PelviDor.Mobile.Libraries.Interfaces.Resources.Configuration;
using PelviDor.Mobile.Libraries.Interfaces.Sync;
using PelviDor.Mobile.Libraries.Interfaces.UserManagement;
using PelviDor.Mobile.Plugins.GpsExtended;
using PelviDor.Mobile.Resources.Local;
using PelviDor.Mobile.Resources.Remote;
using PelviDor.Plugins.GpsStatus.Core;
using PelviDor.Mobile.Business.Logic.Operation;
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Busines.Entities.Operation;
using Xunit;

namespace Business.Tests
{
    public class LoginTests : IAsyncLifetime
    {
        private LoggedUser _loggedUser;

        public async Task InitializeAsync()
        {
            await TestEnvironment.EnsureInitializedAsync();
            var ioc = Mvx.IoCProvider;
            _loggedUser = new LoggedUser(
                ioc.Resolve<IConfigurationServiceLoader>(), ioc.Resolve<IAsyncLoadableFactory<ICredentialsList>>(), ioc.Resolve<IDevice>(),
                ioc.Resolve<IGpsManager>(), ioc.Resolve<Store>(), TestDouble<INormalizerGeocoderProvider>.Create(), ioc.Resolve<INotificationService>(),
                ioc.Resolve<IAsyncLoadableFactory<IParametersManager>>(), ioc.Resolve<IPushNotificationsBuilderService>(), ioc.Resolve<IRemoteStore>(),
                new AllServiceListConfigs(ioc.Resolve<Store>()), ioc.Resolve<ITerminalValidationService>(), ioc.Resolve<ITextSource>());
        }

        public Task DisposeAsync() => Task.CompletedTask;

        private Task<System.Tuple<CredentialCheckEnum, TerminalValidationEnum>> LoginAsync(string user, string password) =>
            _loggedUser.LoginUserAsync(new Credentials { Username = user, Password = password }, false,
                                       Mvx.IoCProvider.Resolve<IGeneralConfiguration>(), Mvx.IoCProvider.Resolve<IAsyncLoadableFactory<IProfileParametersList>>());

        [Fact]
        public async Task AWrongPasswordIsRefusedAndNobodyIsLoggedIn()
        {
            var result = await LoginAsync("0010100042", "wrong");

            Assert.Equal(CredentialCheckEnum.Invalid, result.Item1);
            Assert.False(_loggedUser.UserLoggedIn);
        }

        [Fact]
        public async Task CredentialsMarkedInvalidAreRefusedWithoutAskingTheServer()
        {
            var result = await _loggedUser.LoginUserAsync(new Credentials { Username = "0010100042", Password = "ruta42", InvalidCredentials = true }, false, null, null);

            Assert.Equal(CredentialCheckEnum.DatabaseError, result.Item1);
            Assert.False(_loggedUser.UserLoggedIn);
        }

        [Fact]
        public async Task AnAppOlderThanTheVersionPastItsEndDateIsNotLoggedIn()
        {
            var appInfo = (AppInfo)Mvx.IoCProvider.Resolve<IAppInfo>();
            appInfo.AppVersion = "4.1.0.0";
            try
            {
                var result = await _loggedUser.LoginUserAsync(new Credentials { Username = "0010100042", Password = "ruta42" }, true,
                                                              Mvx.IoCProvider.Resolve<IGeneralConfiguration>(), Mvx.IoCProvider.Resolve<IAsyncLoadableFactory<IProfileParametersList>>());

                Assert.Equal(TerminalValidationEnum.ForceUpdate, result.Item2);
                Assert.False(_loggedUser.UserLoggedIn);
            }
            finally
            {
                appInfo.AppVersion = "4.2.0.0";
            }
        }

        [Fact]
        public async Task TheCourierLogsInWithHisReferenceDataAndLogsOff()
        {
            var result = await LoginAsync("0010100042", "ruta42");
            var loggedIn = _loggedUser.UserLoggedIn;
            // A first login clears the courier's services order; his list must still be ordered.
            TestEnvironment.LoggedUser.UserLoggedIn = true;
            try
            {
                Assert.Single(await ServicesOrderManager.GetOrderedServicesAsync(new[] { new ServiceEntity { Number = "0010100001", ServiceType = ServiceTypeEnum.Delivery } }));
            }
            finally
            {
                TestEnvironment.LoggedUser.UserLoggedIn = false;
            }
            await _loggedUser.LogoffUserAsync(Mvx.IoCProvider.Resolve<IGeneralConfiguration>(), TestDouble<IBarcodeReader>.Create(), TestDouble<IBluetoothManager>.Create());

            var credentials = await Mvx.IoCProvider.Resolve<IAsyncLoadableFactory<ICredentialsList>>().LoadAndGetInstanceAsync();
            var queued = (await MobileOperationsList.Instance.GetOperationsToSendAsync()).Select(o => o.OperationType).ToList();
            Assert.Equal((CredentialCheckEnum.Valid, true), (result.Item1, loggedIn));
            Assert.Equal(("0010100042", "00042", "00101"), (_loggedUser.User.Username, _loggedUser.User.UserID, _loggedUser.User.StoreID));
            Assert.True(credentials.ContainsKey("0010100042"));
            Assert.Contains(OperationTypeEnum.SessionInitialized, queued);
            Assert.Contains(OperationTypeEnum.SessionEnded, queued);
            Assert.False(_loggedUser.UserLoggedIn);
        }
    }
}
