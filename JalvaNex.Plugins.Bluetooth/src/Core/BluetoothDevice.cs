/*
 * Plain device record with a display name and a MAC address.
 */
namespace JalvaNex.Plugins.Bluetooth.Core
{
    public class BluetoothDevice
    {
        public string Name { get; set; }
        public string MacAddress { get; set; }
    }
}
