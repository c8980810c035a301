/*
 * Walks the manifest delivery screen through its views: it opens it from the side menu, takes the
 * date from its picker, and types two deliveries. It sets 10:30 on the first row's time picker for
 * both, picks a messenger, and takes and previews a photo. Confirming returns to the main list.
 * The test then polls the local server's recorded operations until two Manifest operations arrive,
 * and checks their service numbers and times.
 */
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Widget;
using JalvaNex.Libraries.Core.Services.ApplicationContext.Model.Interfaces;
using JalvaNex.Libraries.Core.Services.LanguageBinder;
using JalvaNex.Libraries.Droid.Support.V7.Components.Controls;
using JalvaNex.Libraries.Droid.Support.V7.Views.ContextualMenu;
using MvvmCross;
using PelviDor.Mobile.Application.Droid;
using PelviDor.Mobile.Application.ViewModels;
using PelviDor.Mobile.Application.ViewModels.Preview;
using Constants = PelviDor.Mobile.Presentation.Logic.Common.Constants;
using View = Android.Views.View;
using Xunit;

namespace Droid.Tests
{
    public class ManifestTests
    {
        [Fact]
        public async Task AManifestFilledThroughItsViewsShowsItsPhotoAndReachesTheServerWithItsTimes()
        {
            await Phone.EnsureStartedAsync();
            var texts = Mvx.IoCProvider.Resolve<ITextLanguageBinder>();
            Phone.SignIn();
            Phone.WaitFor<MainServicesViewModel>();
            // Selecting the Home item opens the side menu, whose options list is searched next.
            ActivityThread.Current.TopActivity.SelectOptionsItem(new Android.Views.MenuItem(0, Android.Resource.Id.Home, 0, null));
            Phone.Row<MenuOptionsExpandableRecyclerView>(Resource.Id.optionsExpandableRecyclerView, item => (item as IOption)?.Id == "AllowDeliveryWithManifest").PerformClick();
            Phone.WaitFor<ManifestDeliveriesViewModel>(m => m.Users.Count > 0);

            // The date from its picker (the day it shows), two deliveries typed.
            Phone.View<TextView>(Resource.Id.TVDateFilter).PerformClick();
            // Accepts the picker as it opens, keeping the day it shows.
            Phone.WaitForDialog().ClickButton((int)DialogButtonType.Positive);
            foreach (var barcode in new[] { "001010000101", "001010000102" })
            {
                Phone.Type(Resource.Id.ETScanNumber, barcode);
                Phone.View<Button>(View.NoId, b => b.Text == "Aceptar").PerformClick();
                // The typed barcode is one digit shorter than the service number. For
                // "0010100000101", Substring(6) is "0000101", the end of "001010000101". The loop
                // waits until that delivery is in the list before typing the next one.
                Phone.WaitFor<ManifestDeliveriesViewModel>(m => m.Deliveries.Any(d => barcode.EndsWith(d.ServiceNumber.Substring(6))));
            }

            // The first row's time button: 10:30 on its picker, for both deliveries; a messenger.
            ((Android.Views.ViewGroup)Phone.Row<SelectableRecyclerView>(Resource.Id.manifestDeliveriesLayout, item => true)).ChildViews.OfType<Button>().First().PerformClick();
            var time = (TimePickerDialog)Phone.WaitForDialog();
            time.UpdateTime(10, 30);
            time.ClickButton((int)DialogButtonType.Positive);
            // The time is confirmed in the view model before the next dialog is answered.
            Phone.WaitFor<ManifestDeliveriesViewModel>(m => m.Deliveries[0].TimeString == "10:30");
            // Accepting this dialog is what carries 10:30 to both deliveries, as the assert on
            // manifestDate checks for each.
            Phone.WaitForDialog().ClickButton((int)DialogButtonType.Positive);
            // Position 1 picks a messenger from the spinner.
            Phone.View<Spinner>(View.NoId).SetSelection(1);

            // The photo, then its preview, which shows it under its title.
            Phone.View<Button>(View.NoId, b => b.Text == "Foto").PerformClick();
            Phone.TakePhoto();
            // The preview button is used only once the view model holds the photo.
            Phone.WaitFor<ManifestDeliveriesViewModel>(m => m.HasPhotoStream);
            Phone.View<Button>(View.NoId, b => b.Text == "Ver").PerformClick();
            Phone.WaitFor<ManifestPhotoPreviewViewModel>(p => p.Previews.Count == 1);
            Phone.View<ImageView>(View.NoId, i => i.Bitmap != null);
            Phone.View<TextView>(View.NoId, t => t.Text == texts.GetText("Photo_Manifest_Title") && t.IsShown);
            Assert.DoesNotContain(Dialog.Open, d => d.IsShowing);
            ActivityThread.Current.Back();

            // Accept sends the manifest, both deliveries at 10:30, and returns to the main list.
            Phone.WaitFor<ManifestDeliveriesViewModel>();
            Phone.Menu(texts.GetText(Constants.OPTIONBASE_CONFIRM.ResourceKey));
            Phone.WaitFor<MainServicesViewModel>();
            // Polls up to 600 times at 100 ms, about a minute, until both Manifest operations have
            // reached the server.
            var sent = new JsonNode[0];
            for (var waited = 0; waited < 600 && sent.Length < 2; waited++)
            {
                Android.OS.Looper.MainLooper?.RunPending();
                Thread.Sleep(100);
                // The server's recorded data is read under its lock, since the server writes it
                // while the app uploads.
                lock (Phone.Server.Lock)
                {
                    // If the server has no "Operations" array yet, the previous result is kept and
                    // the loop tries again.
                    sent = (Phone.Server.Root["Operations"] as JsonArray)?.Where(o => (string)o["OperationType"] == "Manifest")
                        .Select(o => JsonNode.Parse((string)o["Parameters"])).ToArray() ?? sent;
                }
            }
            // Sorted first, because the two operations may reach the server in either order.
            Assert.Equal(new[] { "0010100000101", "0010100000102" }, sent.Select(p => (string)p["serviceNumber"]).OrderBy(n => n));
            // Each manifestDate ends with the time set on the picker, whatever date comes before
            // it.
            Assert.All(sent, p => Assert.EndsWith(" 10:30:00", (string)p["manifestDate"]));

            Phone.LogOff();
        }
    }
}
