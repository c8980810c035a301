using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using PelviDor.Mobile.Application.Droid.Views.Base;
using PelviDor.Mobile.Application.ViewModels;

namespace PelviDor.Mobile.Application.Droid.Views.Configuration
{
    /// <summary>
    /// Dialog to choose the Bluetooth barcode reader (layout Fragment_ConfigurationBluetoothDevices).
    /// The configuration view model, with its Bluetooth devices loaded, must be assigned as
    /// ViewModel before it is shown; accept tests and keeps the chosen device, cancel undoes the
    /// choice.
    /// </summary>
    public class ConfigurationBluetoothDevicesFragment : PelviDorDialogFragmentView<ConfigurationViewModel>
    {
        public ConfigurationBluetoothDevicesFragment(Context context)
            : base(null, context)
        {
        }

        public override Dialog OnCreateDialog(Bundle savedState)
        {
            var dialog = (AlertDialog)base.OnCreateDialog(savedState);

            dialog.SetButton((int)DialogButtonType.Negative, MyViewModel.TextSource.GetText("Label_Button_Cancel"),
                (sender, e) => MyViewModel.CancelBluetoothDevicesCommand.Execute(null));
            // The device is kept only when the connection test passes; otherwise the view model
            // tells the user it could not connect.
            dialog.SetButton((int)DialogButtonType.Positive, MyViewModel.TextSource.GetText("Label_Button_Accept"),
                async (sender, e) => await MyViewModel.ConfirmBluetoothDevicesAsync());

            return dialog;
        }

        /// <summary>
        /// The device list is bound by the layout; nothing else to wire up.
        /// </summary>
        protected override void LastChanceCreateDialog(View view)
        {
        }
    }
}
