using System;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross;
using MvvmCross.ViewModels;
using PelviDor.Mobile.Application.Core;
using Xunit;

namespace Application.Tests
{
    public class ScreensTests
    {
        /// <summary>
        /// Every type App.Initialize registers resolves from what App, Setup and the plugins
        /// register. Left out: IAssignmentPresentation, whose only constructor takes the
        /// assignment type; the presentations build it with `new` and nothing resolves it.
        /// </summary>
        [Fact]
        public async Task EveryTypeTheAppRegistersResolves()
        {
            await AppHost.EnsureInitializedAsync();

            var failures = AppHost.IoC.Registered.Distinct()
                .Where(t => t != typeof(PelviDor.Mobile.Presentation.Logic.Views.Assign.IAssignmentPresentation))
                .Select(t =>
            {
                try
                {
                    return Mvx.IoCProvider.Resolve(t) == null ? t.Name + ": null" : null;
                }
                catch (Exception exception)
                {
                    return t.Name + ": " + exception.Message;
                }
            }).Where(f => f != null).ToList();

            Assert.NotEmpty(AppHost.IoC.Registered);
            Assert.True(failures.Count == 0, string.Join("\n", failures));
        }

        /// <summary>
        /// Navigation builds each screen's view model from what App, Setup and the plugins
        /// register (the view models made by a parent screen are left out).
        /// </summary>
        [Fact]
        public async Task EveryScreenIsBuiltFromWhatTheAppRegisters()
        {
            await AppHost.EnsureInitializedAsync();
            var screens = typeof(App).Assembly.GetTypes()
                .Where(t => typeof(IMvxViewModel).IsAssignableFrom(t) && !t.IsAbstract && !t.ContainsGenericParameters)
                .Where(t => t.GetConstructors().Any(c => !c.GetParameters().Any(p => typeof(IMvxViewModel).IsAssignableFrom(p.ParameterType))))
                .ToList();

            var failures = screens.Select(t =>
            {
                try
                {
                    Mvx.IoCProvider.IoCConstruct(t);
                    return null;
                }
                catch (Exception exception)
                {
                    return t.Name + ": " + exception.Message;
                }
            }).Where(f => f != null).ToList();

            Assert.Contains(typeof(PelviDor.Mobile.Application.ViewModels.LoginViewModel), screens);
            Assert.True(failures.Count == 0, string.Join("\n", failures));
        }
    }
}
