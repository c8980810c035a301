/*
 * Checks that SimpleMenuViewModel's DoWorkAsync marks the screen busy with the given message while
 * the work runs. When the work throws, the failure is published as an error notification with the
 * exception's message and the busy state ends. The test registers a real NotificationService in a
 * reset container and collects the generic messages it delivers.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using JalvaNex.Libraries.Core.ViewModels.SimpleMenu;
using JalvaNex.Plugins.Notification;
using JalvaNex.Plugins.Notification.Core;
using JalvaNex.Plugins.Notification.Messages;
using JalvaNex.Plugins.Notification.Messages.OneWay;
using MvvmCross;
using Xunit;

namespace Core.Tests
{
    public class DoWorkTests
    {
        private sealed class WorkingViewModel : SimpleMenuViewModel
        {
            /// <summary>
            /// Exposes the protected DoWorkAsync with a fixed busy message.
            /// </summary>
            public Task RunAsync(Func<Task> work) => DoWorkAsync(work, "Cargando...");
        }

        [Fact]
        public async Task DoWork_ShowsAFailureAsAnErrorAndEndsBusy()
        {
            TestContainer.Reset();
            var notifications = new NotificationService();
            Mvx.IoCProvider.RegisterSingleton<INotificationService>(notifications);
            var shown = new List<NotificationGenericMessage>();
            notifications.Subscribe<NotificationGenericMessage>(m => { shown.Add(m); return Task.CompletedTask; });
            var viewModel = new WorkingViewModel();
            var busyWhileWorking = false;

            await viewModel.RunAsync(() =>
            {
                // Read inside the work, because only while it runs must IsBusy be true with the
                // given message.
                busyWhileWorking = viewModel.IsBusy && viewModel.BusyMessage == "Cargando...";
                // Thrown before any task is returned, so the failure reaches DoWorkAsync from the
                // call itself rather than from an awaited task.
                throw new InvalidOperationException("No connection");
            });

            Assert.True(busyWhileWorking);
            Assert.False(viewModel.IsBusy);
            // Exactly one notification: the failure is shown once.
            var error = Assert.Single(shown);
            Assert.Equal("No connection", error.Message);
            Assert.Equal(NotificationSeverityEnum.Error, error.Severity);
        }
    }
}
