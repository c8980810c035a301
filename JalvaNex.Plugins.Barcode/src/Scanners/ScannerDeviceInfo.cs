/*
 * Holds one manufacturer and model pair that identifies a scanner device.
 */
namespace JalvaNex.Plugins.Barcode.Scanners
{
    public class ScannerDeviceInfo
    {
        public string Manufacturer { get; set; }

        public string Model { get; set; }
    }
}
