/*
 * Checks app startup through the shared AppHost, covering the texts that are loaded and the first
 * screen shown. It also checks that the terminal validation message for non-working time comes
 * from a parameters manager that holds only a working schedule.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross;
using MvvmCross.Localization;
using PelviDor.Mobile.Application.ViewModels;
using PelviDor.Mobile.Application.ViewModels.Base;
using PelviDor.Mobile.Business.Entities.Common;
using PelviDor.Mobile.Business.Entities.Sync;
using PelviDor.Mobile.Libraries.Interfaces.Common;
using Xunit;

namespace Application.Tests
{
    public class AppStartTests
    {
        [Fact]
        public async Task AppInitializesWithItsTextsAndStartsOnTheInitializationScreen()
        {
            // Screens are kept for the whole process, so the first one shown is the initialization
            // screen whichever test started the app.
            await AppHost.StartToLoginAsync();

            // A non-empty text for a known key shows that the language resources were loaded from
            // the output folder.
            Assert.False(string.IsNullOrEmpty(Mvx.IoCProvider.Resolve<IMvxLanguageBinder>().GetText("Common_Continue")));
            Assert.IsType<InitializationViewModel>(AppHost.Screens.Shown.First());
        }

        [Fact]
        public async Task OutsideWorkingTimeAScheduleOfTwoPartsIsToldByItsFirstPart()
        {
            await AppHost.EnsureInitializedAsync();

            // The schedule has two parts separated by '|', and the message is expected to be only
            // the part before it.
            var message = await ExtensionMethods.GetTerminalValidationMessageAsync(null, TerminalValidationEnum.NotWorkingTime, new WorkingSchedule("08:00-20:00|L-V"));

            Assert.Equal("08:00-20:00", message);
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

            /// <summary>
            /// Only TMSWorkingSchedule exists; every other parameter reports as missing.
            /// </summary>
            public Task<bool> ExistsAsync(ParametersEnum param) => Task.FromResult(param == ParametersEnum.TMSWorkingSchedule);

            /// <summary>
            /// The (T)(object) cast works only for T = string; any other T throws
            /// InvalidCastException for the schedule parameter.
            /// </summary>
            public Task<T> GetTypedValueAsync<T>(ParametersEnum param, T defaultValue = default(T))
                => Task.FromResult(param == ParametersEnum.TMSWorkingSchedule ? (T)(object)_schedule : defaultValue);

            public Task<bool> IsParameterValidAsync(ParametersEnum param) => ExistsAsync(param);
        }
    }
}
