/*
 * Checks that messages raised by the app reach the screen that is on top. The cases are a rejected
 * scanned code on the service details, an empty message refused, and a pushed message whose
 * notification action reloads the tasks. They also cover a new task addressed through the user
 * picker and uploaded to the server, and a question raised when the GPS provider is turned off.
 * Each test starts the app, signs in and ends logged off. Where no view-model wait fits, the tests
 * poll by running the main looper's pending work and sleeping 100 ms up to a fixed bound, so a
 * slow step ends in a failed assertion and not in a hang.
 */
using System.Collections.Generic;
using System.Text.Json.Nodes;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Locations;
using Android.Widget;
using JalvaNex.Libraries.Core.Services.LanguageBinder;
using MvvmCross;
using PelviDor.Mobile.Application.ViewModels;
using PelviDor.Mobile.Presentation.Logic.Common;
using Xunit;
using Resource = PelviDor.Mobile.Application.Droid.Resource;

namespace Droid.Tests
{
    /// <summary>
    /// The app's messages reach the screen on top, once.
    /// </summary>
    public class NotificationTests
    {
        /// <summary>
        /// The binder is resolved from the IoC container on each access, so it may only be read
        /// after the app has started.
        /// </summary>
        private static ITextLanguageBinder Texts => Mvx.IoCProvider.Resolve<ITextLanguageBinder>();

        /// <summary>
        /// The driver opens the main menu (the home button) and picks the option.
        /// </summary>
        private static void OpenMainMenuOption(string id)
        {
            // The top activity both receives the Home item and, cast to an MvvmCross view, holds
            // the host view model; the cast throws if it is not such a view.
            var top = ActivityThread.Current.TopActivity;
            // A menu item with the Home id stands for the home button press that opens the main
            // menu.
            top.SelectOptionsItem(new Android.Views.MenuItem(0, Android.Resource.Id.Home, 0, null));
            var host = (HostViewModel)((MvvmCross.Views.IMvxView)top).ViewModel;
            // The options fill in after the menu opens, so this polls up to 300 times 100 ms,
            // about 30 s, for the id among the grouped options; if the id never appears, the
            // command still runs with it.
            for (var waited = 0; waited < 300 && !host.MainMenuOptions.SelectMany(g => g.ChildrenAsObservable).Any(o => o.Id == id); waited++)
            {
                // Running the main looper's pending work lets UI-thread posts complete while the
                // test thread waits.
                Android.OS.Looper.MainLooper?.RunPending();
                Thread.Sleep(100);
            }
            host.ProcessOptionCommand.Execute(id);
        }

        [Fact]
        public async Task AWrongCodeScannedOnTheDetailsIsToldThere()
        {
            await Phone.EnsureStartedAsync();
            Phone.WaitFor<LoginViewModel>();
            Phone.SignIn();
            Phone.OpenDetails("0010100000005");

            // The scan's message is published in the default channel; the details, on top, show it.
            Phone.Menu(Texts.GetText(Constants.OPTIONBASE_BARCODE.ResourceKey));
            Phone.Scan("12AB");
            // The dialog must carry the invalid barcode text for the code just scanned.
            var dialog = Phone.WaitForDialog();
            Assert.Equal(Texts.GetText("Message_Info_InvalidBarcode"), dialog.MessageText);
            // The message must show over the details, so the top view model is still the details
            // one.
            Assert.IsType<ServicesDetailViewModel>(Phone.TopViewModel());
            dialog.ClickButton((int)DialogButtonType.Positive);

            // The driver logs off, leaving the details once asked.
            ActivityThread.Current.TopActivity.SelectOptionsItem(new Android.Views.MenuItem(0, Android.Resource.Id.Home, 0, null));
            Phone.Menu(Texts.GetText(Constants.OPTIONBASE_LOGOFF.ResourceKey));
            Phone.WaitForDialog().ClickButton((int)DialogButtonType.Positive);
            Phone.WaitFor<LoginViewModel>();
        }

        [Fact]
        public async Task AnEmptyMessageIsRefusedWithItsMessage()
        {
            await Phone.EnsureStartedAsync();
            Phone.WaitFor<LoginViewModel>();
            Phone.SignIn();
            Phone.WaitFor<MainServicesViewModel>();
            OpenMainMenuOption("MessageMobileView");
            Phone.WaitFor<MessagesViewModel>(m => m.CurrentPage != null);

            // The send button is pressed with nothing typed, so the message submitted is empty.
            Phone.View<Android.Widget.Button>(Android.Views.View.NoId, b => b.Text == "Enviar").PerformClick();
            var dialog = Phone.WaitForDialog();
            Assert.Equal(Texts.GetText("Common_UnableToSubmit"), dialog.MessageText);
            dialog.ClickButton((int)DialogButtonType.Positive);

            Phone.LogOff();
        }

        [Fact]
        public async Task TheTasksKeepTheirPagesAfterTheNotificationsReadAll()
        {
            await Phone.EnsureStartedAsync();
            Phone.WaitFor<LoginViewModel>();
            Phone.SignIn();
            Phone.WaitFor<MainServicesViewModel>();
            OpenMainMenuOption("ToDoListMobileView");
            // The page count before the push is kept, so it can be compared after the reload.
            var pages = Phone.WaitFor<TasksViewModel>(t => t.RelaySubsets.Count > 0).RelaySubsets.Count;

            // The office sends the driver a message, and its push of pending messages shows the app's
            // notification once the sync has it; the notification's "read all" reloads the tasks.
            Phone.WaitForSynced<TasksViewModel>();
            lock (Phone.Server.Lock)
            {
                // The message is added to the server's UserMessages under its lock and saved; its
                // ID matches the Id the push carries.
                Phone.Server.Array("UserMessages").Add(new JsonObject
                {
                    ["MessageType"] = "1", ["ID"] = "n1", ["FranchiseID"] = "00101", ["UserID"] = "00042", ["Text"] = "Llamar a la base",
                });
                Phone.Server.Save();
            }
            // The push names the device, franchise, user and message id, with the Type that marks
            // a pending message.
            Firebase.Messaging.FirebaseMessaging.Deliver(new Firebase.Messaging.RemoteMessage(new Dictionary<string, string>
            {
                ["DeviceID"] = "PDA-00101-01", ["FranchiseID"] = "00101", ["Id"] = "n1", ["Type"] = "MessagePending", ["UserID"] = "00042",
            }));
            var manager = (NotificationManager)ActivityThread.Current.Application.GetSystemService(Context.NotificationService);
            // The active notifications are keyed by id, and this polls up to 300 times 100 ms for
            // id 2000.
            for (var waited = 0; waited < 300 && !manager.Active.ContainsKey(2000); waited++)
            {
                Android.OS.Looper.MainLooper?.RunPending();
                Thread.Sleep(100);
            }
            var tasks = Phone.WaitFor<TasksViewModel>();
            var reloaded = false;
            // The handler sets reloaded on any CurrentPage change and never clears it, so one
            // reload satisfies the wait below.
            tasks.PropertyChanged += (sender, args) => reloaded |= args.PropertyName == nameof(TasksViewModel.CurrentPage);
            // The notification's first action is the one sent as "read all".
            manager.Active[2000].Actions.First().Value.Send();
            Phone.WaitFor<TasksViewModel>(t => reloaded);
            // The reload must keep the same number of pages as before the push.
            Assert.Equal(pages, tasks.RelaySubsets.Count);

            Phone.LogOff();
        }

        [Fact]
        public async Task ANewTaskGoesToTheUserTurnedToOnThePicker()
        {
            await Phone.EnsureStartedAsync();
            Phone.WaitFor<LoginViewModel>();
            Phone.SignIn();
            Phone.WaitFor<MainServicesViewModel>();
            OpenMainMenuOption("ToDoListMobileView");
            Phone.WaitFor<TasksViewModel>();
            Phone.Menu(Texts.GetText(Constants.OPTIONBASE_ADDTASK.ResourceKey));
            Phone.WaitFor<TaskNewViewModel>();

            // The user picker shows the franchise's users; the driver turns it to 00043's and accepts.
            Phone.View<Android.Views.View>(Resource.Id.new_task_select_user_value_text_view).PerformClick();
            var dialog = Phone.WaitForDialog();
            // The dialog's custom view must hold exactly one number picker.
            var picker = Phone.ViewsIn<NumberPicker>(dialog.CustomView).Single();
            // Picker values start at MinValue, so the value is MinValue plus the index of the
            // entry starting with "00043-"; for example, MinValue 0 and the entry at index 2 give
            // 2.
            picker.Turn(picker.MinValue + System.Array.FindIndex(picker.GetDisplayedValues(), u => u.StartsWith("00043-")));
            dialog.ClickButton((int)DialogButtonType.Positive);
            Phone.Type(Resource.Id.text_view_task_description, "Revisar el furgon");
            Phone.Type(Resource.Id.new_task_message_body_value_text_view, "Antes de salir");
            Phone.Menu(Texts.GetText(Constants.OPTIONBASE_CONFIRM.ResourceKey));

            // The sync uploads it, and the server keeps it for 00043.
            JsonObject task = null;
            // This polls up to 900 times 100 ms, about 90 s, for the uploaded task, reading the
            // server under its lock.
            for (var waited = 0; waited < 900 && task == null; waited++)
            {
                Android.OS.Looper.MainLooper?.RunPending();
                Thread.Sleep(100);
                lock (Phone.Server.Lock)
                {
                    // The uploaded text starts with the description followed by a bar; a missing
                    // Text casts to null, so that message is skipped.
                    task = Phone.Server.Array("UserMessages").OfType<JsonObject>().FirstOrDefault(m => ((string)m["Text"])?.StartsWith("Revisar el furgon|") == true);
                }
            }
            // The null-conditional read makes a missing upload fail the assertion instead of
            // throwing.
            Assert.Equal("00043", (string)task?["UserID"]);

            Phone.LogOff();
        }

        [Fact]
        public async Task TheGpsTurnedOffAsksToTurnItOn()
        {
            await Phone.EnsureStartedAsync();
            Phone.WaitFor<LoginViewModel>();
            Phone.SignIn();
            Phone.WaitFor<MainServicesViewModel>();

            LocationManager.SetHostProviderEnabled(LocationManager.GpsProvider, false);
            var question = Phone.WaitForDialog();
            // Turning the GPS provider off must raise a question titled with the GPS-not-available
            // text.
            Assert.Equal(Texts.GetText("Message_Info_GpsNotAvailable"), question.TitleText);
            // The provider is enabled again before answering, so later tests start with GPS on.
            LocationManager.SetHostProviderEnabled(LocationManager.GpsProvider, true);
            question.ClickItem(1);

            Phone.LogOff();
        }
    }
}
