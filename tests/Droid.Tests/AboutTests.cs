/*
 * Android UI tests of the About screen's Check for Updates. CheckForUpdates signs in, opens About
 * from the driver's menu, taps the label and returns the dialog that answers. The first test
 * checks that exactly one dialog appears. The second test makes the release's icon hang on a local
 * server and checks that the answer arrives anyway.
 */
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Widget;
using JalvaNex.Libraries.Core.Services.LanguageBinder;
using MvvmCross;
using PelviDor.Mobile.Application.Core.ViewModels;
using PelviDor.Mobile.Application.ViewModels;
using Xunit;
using Resource = PelviDor.Mobile.Application.Droid.Resource;

namespace Droid.Tests
{
    public class AboutTests
    {
        [Fact]
        public async Task OneTapOnCheckForUpdatesGivesOneAnswer()
        {
            await Phone.EnsureStartedAsync();
            var answer = CheckForUpdates();

            // The answer, and no second one after it.
            for (var waited = 0; waited < 20; waited++)
            {
                // Runs the work queued on the main thread. Twenty rounds of 100 ms give a second
                // dialog about two seconds to appear; ?. skips the pump when there is no main
                // looper.
                Android.OS.Looper.MainLooper?.RunPending();
                Thread.Sleep(100);
            }
            // The expected text is resolved through the IoC language binder, so the check holds in
            // any language.
            Assert.Equal(Mvx.IoCProvider.Resolve<ITextLanguageBinder>().GetText("Label_Message_NoUpdates"), answer.MessageText);
            Assert.Single(Dialog.Open.Where(d => d.IsShowing));
            answer.ClickButton((int)DialogButtonType.Positive);
            Assert.DoesNotContain(Dialog.Open, d => d.IsShowing);

            // The tests share one app, so each one ends signed out for the next.
            Phone.LogOff();
        }

        [Fact]
        public async Task TheScreenAnswersWhileItsIconIsStillDownloading()
        {
            await Phone.EnsureStartedAsync();
            // The release's icon lies on a server that is slow to answer.
            var iconServer = new TcpListener(IPAddress.Loopback, 0);
            iconServer.Start();
            var iconAnswered = new ManualResetEventSlim();
            // Accepts a single connection and holds it for 15 s without answering, then stops the
            // listener and signals.
            _ = Task.Run(async () =>
            {
                using (await iconServer.AcceptTcpClientAsync())
                {
                    await Task.Delay(15000);
                    iconServer.Stop();
                }
                iconAnswered.Set();
            });
            var release = Phone.Server.Array("AppCenterReleases").OfType<JsonObject>().First();
            // The server's JSON is changed under its Lock because the fake server reads it from
            // another thread.
            lock (Phone.Server.Lock)
            {
                release["app_icon_url"] = $"http://127.0.0.1:{((IPEndPoint)iconServer.LocalEndpoint).Port}/icon.png";
            }
            var answer = CheckForUpdates();
            // The dialog is already here while the icon request is still held open, so the screen
            // did not wait for the icon.
            Assert.False(iconAnswered.IsSet);
            answer.ClickButton((int)DialogButtonType.Positive);

            // Waits up to 20 s for the icon server to finish, then blanks the URL so later tests
            // do not hit the stopped port.
            iconAnswered.Wait(20000);
            lock (Phone.Server.Lock)
            {
                release["app_icon_url"] = "";
            }
            Phone.LogOff();
        }

        /// <summary>
        /// Signs in, opens the About screen from the driver's menu and taps Check for Updates; gives its answer.
        /// </summary>
        private static AlertDialog CheckForUpdates()
        {
            Phone.SignIn();
            Phone.WaitFor<MainServicesViewModel>();

            // The option text is passed as it stands.
            Phone.OpenDriversMenu().ProcessOptionCommand.Execute("NoProfile");
            Phone.WaitFor<AboutViewModel>(a => a.ViewVisible);
            Phone.View<TextView>(Resource.Id.TVCheckForUpdatesLabel).PerformClick();
            return Phone.WaitForDialog();
        }
    }
}
