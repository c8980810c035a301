/*
 * Loads the timer plugin into a fresh container and checks that a started timer calls back
 * repeatedly with the state it was given, then stops once disposed.
 */
using System;
using System.Threading;
using MvvmCross;
using MvvmCross.Base;
using MvvmCross.IoC;
using MvvmCross.Plugin;
using ITimer = PelviDor.Mobile.Plugins.Timer.ITimer;
using Xunit;

namespace Plugins.Tests
{
    [Collection("Mvx")]
    public class TimerTests
    {
        [Fact]
        public void Timer_calls_back_with_its_state_until_disposed()
        {
            MvxSingleton.ClearAllSingletons();
            MvxIoCProvider.Initialize();
            new MvxPluginManager(null).EnsurePluginLoaded<PelviDor.Mobile.Plugins.Timer.Plugin>();

            var ticks = 0;
            object received = null;
            using (var ticked = new ManualResetEventSlim())
            {
                var timer = Mvx.IoCProvider.Resolve<ITimer>();
                // The callback runs off the test thread, so the count uses Interlocked and
                // Volatile, and the event is set once two ticks have arrived, with a 10 ms due
                // time and period.
                timer.Start(state => { received = state; Interlocked.Increment(ref ticks); if (Volatile.Read(ref ticks) >= 2) ticked.Set(); }, "sync", TimeSpan.FromMilliseconds(10), TimeSpan.FromMilliseconds(10));
                Assert.True(ticked.Wait(TimeSpan.FromSeconds(5)));

                timer.Dispose();
                // A callback that is already running when Dispose returns may still finish, so the
                // 100 ms wait accepts at most one tick beyond this count.
                var afterDispose = Volatile.Read(ref ticks);
                Thread.Sleep(100);
                Assert.InRange(Volatile.Read(ref ticks), afterDispose, afterDispose + 1);
            }
            // Checked after the event is disposed; the callbacks above only ever stored the "sync"
            // state passed to Start.
            Assert.Equal("sync", received);
        }
    }
}
