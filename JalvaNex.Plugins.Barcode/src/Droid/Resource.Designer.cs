// Resource ids of this plugin's Android half, as the Android build generates them for a library
// project (ZxingScannerProvider inflates Layout.BarcodeView). The ids are the app's own
// (013 Resource.Designer), which the app would copy in at start through ResourceIdManager.
namespace JalvaNex.Plugins.Barcode.Droid
{
    public partial class Resource
    {
        public partial class Layout
        {
            public static int BarcodeView = 2131427359;
        }
    }
}
