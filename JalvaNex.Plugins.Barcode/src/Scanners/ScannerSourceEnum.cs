/*
 * Origins of a scan; ScanResult uses CurrentScanner for codes given without a scanner.
 */
namespace JalvaNex.Plugins.Barcode.Scanners
{
    public enum ScannerSourceEnum
    {
        Camera,
        Scanner,
        MSR,
        BluetoothSPP,
        Other,
        AdbBroadcast,
        ZiiTag,
        CurrentScanner
    }
}
