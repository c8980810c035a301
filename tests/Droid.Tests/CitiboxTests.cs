using System.Linq;
using System.Threading.Tasks;
using Android.Content;
using Android.Views;
using Android.Widget;
using MvvmCross.Droid.Support.V7.RecyclerView;
using PelviDor.Mobile.Application.Core.ViewModels.Citibox;
using PelviDor.Mobile.Application.Core.ViewModels.VolumesReceived;
using PelviDor.Mobile.Application.Droid.Controls.Views;
using PelviDor.Mobile.Application.ViewModels;
using PelviDor.Mobile.Presentation.Logic.Views.Signature.SignatureTypes;
using Xunit;
using Resource = PelviDor.Mobile.Application.Droid.Resource;

namespace Droid.Tests
{
    public class CitiboxTests
    {
        [Fact]
        public async Task DeliveryNineGoesVolumeByVolumeIntoACitiboxLockerToItsFin()
        {
            await Phone.EnsureStartedAsync();
            Phone.SignIn();
            Phone.OpenDetails("0010100000009");
            Phone.Menu("Continuar");

            // Each volume is read first: the amounts say so, and the row's red mark opens the volumes received.
            Phone.WaitForDialog().ClickButton((int)DialogButtonType.Positive);
            var amounts = Phone.Row<MvxRecyclerView>(View.NoId, item => item is PelviDor.Mobile.Application.ViewModels.Valorization.AmountModel);
            ((ViewGroup)amounts).ChildViews.OfType<ImageView>().First(i => i.Visibility == ViewStates.Visible).PerformClick();
            Phone.WaitFor<VolumesReceivedViewModel>();
            // The first volume's code is typed, and the keyboard's done key reads it; the others are scanned.
            var typed = Phone.View<EditText>(View.NoId, e => e.IsShown);
            typed.Text = "E001010010100000009001";
            typed.OnEditorAction(Android.Views.InputMethods.ImeAction.Done);
            Phone.WaitForDialog().ClickButton((int)DialogButtonType.Positive);
            Phone.WaitFor<VolumesReceivedViewModel>(v => v.GroupedVolumes.Single().ChildrenAsObservable.Count == 1);
            for (var volume = 2; volume <= 3; volume++)
            {
                Phone.Menu("Barcode Reader");
                Phone.Scan($"E001010010100000009{volume:000}", ZXing.BarcodeFormat.CODE_128);
                Phone.WaitForDialog().ClickButton((int)DialogButtonType.Positive);
            }
            Phone.Menu("Continuar");
            Phone.WaitFor<ValorizationViewModel>();
            Phone.Menu("Continuar");

            // The Citibox page: the label code read from its QR code, the phone (the country code comes filled).
            var signature = Phone.WaitFor<SignatureViewModel>(s =>
            {
                if (s.SelectedSignatureType == null && Android.App.Dialog.Open.LastOrDefault(d => d.IsShowing) is Android.App.AlertDialog message)
                {
                    // The delivery has no point corners, which the message says (an empty one kept the screen waiting).
                    Assert.NotEmpty(message.MessageText);
                    message.ClickButton(DialogInterface.ButtonPositive);
                }
                return s.SelectedSignatureType != null && s.SignatureTypes?.Any(t => t.SignatureType is CitiboxSignatureType) == true;
            });
            Phone.View<SignatureViewPager>(Resource.Id.pager).SetCurrentItem(signature.SignatureTypes.IndexOf(signature.SignatureTypes.First(t => t.SignatureType is CitiboxSignatureType)), true);
            Phone.View<Button>(View.NoId, b => b.Text == "Barcode" && b.IsShown).PerformClick();
            Phone.Scan("CBX123456", ZXing.BarcodeFormat.QR_CODE);
            // The button's camera reads on until the driver stops it (the menu's Barcode Reader).
            Phone.WaitForScanner();
            Phone.Menu("Barcode Reader");
            var phone = (View)Phone.View<MultiAutoCompleteTextViewLayout>(View.NoId, v => v.IsShown);
            while (!(phone is TextView))
            {
                phone = ((ViewGroup)phone).ChildViews.First();
            }
            ((TextView)phone).Text = "666123456";
            Phone.Menu("Aceptar");

            // Each volume tapped gets a box: the driver opens it, puts the volume in and confirms.
            for (var left = 3; left > 0; left--)
            {
                Phone.WaitFor<AffectedVolumesViewModel>(a => a.Volumes.Count == left);
                Phone.Row<MvxRecyclerView>(Resource.Id.Recycler, item => item is AffectedVolume).FindViewWithTag("AffectedVolumeLinearLayout").PerformClick();
                var box = Phone.WaitFor<OpenCitiboxBoxViewModel>();
                Phone.View<Button>(View.NoId, b => b.Text == "Abrir" && b.IsShown).PerformClick();
                // The dialog that opens the box reads the box and its code.
                var open = Phone.WaitForDialog();
                Assert.Equal(new[] { box.BoxDescription, box.BoxCode }, Phone.ViewsIn<TextView>(open.ContentView).Select(t => t.Text).Where(t => !string.IsNullOrEmpty(t)));
                open.ClickButton((int)DialogButtonType.Positive);
                Phone.View<CheckBox>(View.NoId, c => c.Text == box.DepositedPackageConfirm && c.IsShown).Checked = true;
                Phone.Menu(box.TextSource.GetText(PelviDor.Mobile.Presentation.Logic.Common.Constants.OPTIONBASE_CONFIRM.ResourceKey));
            }
            Phone.WaitFor<MainServicesViewModel>();
            Phone.WaitForDialog().ClickButton((int)DialogButtonType.Positive);

            // The app's sync uploads the whole delivery once the last volume is in.
            Assert.Equal("FIN", (string)Phone.ServerService("0010100000009", s => (string)s["CurrentState"] == "FIN")["CurrentState"]);
            Phone.LogOff();
        }
    }
}
