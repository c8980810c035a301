/*
 * Drives the app from its start through AppHost and checks what the user meets first: the texts,
 * the first screen, the working-schedule message, the minimum Android check and the state the file
 * upload saves. Tests that need the login screen start the app up to it. The others only make sure
 * the app is initialized, then build their own view models or calls from test doubles.
 * WorkingSchedule answers as the server's parameters would, but holds nothing except the schedule.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross;
using MvvmCross.Localization;
using MvvmCross.ViewModels;
using Business.Tests;
using JalvaNex.Plugins.Device.Core;
using PelviDor.Mobile.Application.Core.Services;
using PelviDor.Mobile.Application.ViewModels;
using PelviDor.Mobile.Application.ViewModels.Base;
using PelviDor.Mobile.Business.Entities.Common;
using PelviDor.Mobile.Business.Entities.Sync;
using PelviDor.Mobile.Business.Logic.Common;
using PelviDor.Mobile.Libraries.Interfaces.Common;
using Xunit;

namespace Application.Tests
{
    public class AppStartTests
    {
        [Fact]
        public async Task AppInitializesWithItsTextsAndStartsOnTheInitializationScreen()
        {
            // Starting up to the login also initializes the app, so the language binder can be
            // resolved on the next line.
            await AppHost.StartToLoginAsync();

            Assert.False(string.IsNullOrEmpty(Mvx.IoCProvider.Resolve<IMvxLanguageBinder>().GetText("Common_Continue")));
            // Shown keeps the screens in the order they appeared, and the first one must be the
            // initialization screen.
            Assert.IsType<InitializationViewModel>(AppHost.Screens.Shown.First());
        }

        [Fact]
        public async Task OutsideWorkingTimeAScheduleOfTwoPartsIsToldByItsFirstPart()
        {
            await AppHost.EnsureInitializedAsync();

            // The extension is called as a static method with a null first argument, so only the
            // parameters double feeds it. Of "08:00-20:00|L-V", the message keeps the part before
            // the bar.
            var message = await ExtensionMethods.GetTerminalValidationMessageAsync(null, TerminalValidationEnum.NotWorkingTime, new WorkingSchedule("08:00-20:00|L-V"));

            Assert.Equal("08:00-20:00", message);
        }

        /// <summary>
        /// An Android below the minimum the parameters set, past its start date, is told so: the
        /// answer waits for the parameters, which the first call reads from storage.
        /// </summary>
        [Fact]
        public async Task AnAndroidBelowTheMinimumVersionIsToldSoOnceTheParametersAreRead()
        {
            await AppHost.EnsureInitializedAsync();
            // Only MinSDKVersion exists. Any typed read returns a bar-separated value whose first
            // part, 30, is above the phone's 29, and whose last part is the message checked below.
            var parameters = TestDouble<IParametersManager>.Create(p => p
                .Answer(nameof(IParametersManager.ExistsAsync), a => Task.FromResult((ParametersEnum)a[0] == ParametersEnum.MinSDKVersion))
                .Answer(nameof(IParametersManager.GetTypedValueAsync), a => Task.FromResult("30|20200101|Actualice Android")));
            // The factory hands over the parameters only after a 100 ms delay, so the check can
            // pass only if VerifySDKVersion awaits the load.
            var factory = TestDouble<IAsyncLoadableFactory<IParametersManager>>.Create(f => f
                .Answer(nameof(IAsyncLoadableFactory<IParametersManager>.LoadAndGetInstanceAsync), a => Task.Delay(100).ContinueWith(t => parameters)));
            // The facade double answers just the two members the check uses, giving back the
            // device the app registered. The terminate logic double answers nothing.
            var login = new LoginViewModel(TestDouble<IServicesFacade>.Create(f => f
                .Answer(nameof(IServicesFacade.ParametersManagerFactory), a => factory)
                .Answer(nameof(IServicesFacade.Device), a => Mvx.IoCProvider.Resolve<IDevice>())), TestDouble<ITerminateLogic>.Create());

            // The phone's Android is 29.
            Assert.True(await login.VerifySDKVersion());
            Assert.Equal("Actualice Android", login.MinSDKVersionErrorMessage);
        }

        /// <summary>
        /// The file upload, opened from the login once the user and password are typed, keeps the
        /// user in the state saved when the app goes to the background, and not the password.
        /// </summary>
        [Fact]
        public async Task TheFileUploadsSavedStateKeepsTheUserAndNotThePassword()
        {
            var login = await AppHost.StartToLoginAsync();
            login.User = "0010100042";
            login.Password = "ruta42";
            // The count marks where WaitForAsync starts looking, so the upload screen must be one
            // shown after the option is processed.
            var mark = AppHost.Screens.Shown.Count;
            await login.ProcessOptionAsync("MENUITEMID_FILEUPLOAD");
            var upload = await AppHost.Screens.WaitForAsync<FileUploadViewModel>(mark);

            var state = new MvxBundle();
            upload.SaveState(state);

            Assert.Equal("0010100042", state.Data["User"]);
            // Every saved value is searched, not just one key, so the password must appear under
            // no key at all.
            Assert.DoesNotContain("ruta42", state.Data.Values);
        }

        /// <summary>
        /// The parameters as the server sends them, with only the working schedule.
        /// </summary>
        private class WorkingSchedule : IParametersManager
        {
            private readonly string _schedule;

            public WorkingSchedule(string schedule) => _schedule = schedule;

            public Dictionary<string, Parameter> Parameters { get; } = new Dictionary<string, Parameter>();

            public Task LoadAsync() => Task.CompletedTask;

            public Task<bool> ExistsAsync(ParametersEnum param) => Task.FromResult(param == ParametersEnum.TMSWorkingSchedule);

            /// <summary>
            /// The value is cast through object to T, so asking for the schedule as anything but a
            /// string throws InvalidCastException. Every other parameter gets the caller's default.
            /// </summary>
            public Task<T> GetTypedValueAsync<T>(ParametersEnum param, T defaultValue = default(T))
                => Task.FromResult(param == ParametersEnum.TMSWorkingSchedule ? (T)(object)_schedule : defaultValue);

            public Task<bool> IsParameterValidAsync(ParametersEnum param) => ExistsAsync(param);
        }
    }
}
