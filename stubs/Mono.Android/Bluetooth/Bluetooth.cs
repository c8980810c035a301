// Stand-in for Mono.Android written for this project: android.bluetooth. The host example pairs
// devices with the default adapter; a device's socket reads and writes the stream the host gives it
// (a Bluetooth scanner writes its barcodes there).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.Runtime;

namespace Android.Bluetooth
{
    public enum MajorClass
    {
        Misc = 0,
        Computer = 256,
        Phone = 512,
        Networking = 768,
        AudioVideo = 1024,
        Peripheral = 1280,
        Imaging = 1536,
        Wearable = 1792,
        Toy = 2048,
        Health = 2304,
        Uncategorized = 7936,
    }

    /// <summary>The major classes under the name that the plugins' code uses.</summary>
    public static class MajorDeviceClass
    {
        public const MajorClass Misc = MajorClass.Misc;
        public const MajorClass Computer = MajorClass.Computer;
        public const MajorClass Phone = MajorClass.Phone;
        public const MajorClass Networking = MajorClass.Networking;
        public const MajorClass AudioVideo = MajorClass.AudioVideo;
        public const MajorClass Peripheral = MajorClass.Peripheral;
        public const MajorClass Imaging = MajorClass.Imaging;
        public const MajorClass Wearable = MajorClass.Wearable;
        public const MajorClass Toy = MajorClass.Toy;
        public const MajorClass Health = MajorClass.Health;
        public const MajorClass Uncategorized = MajorClass.Uncategorized;
    }

    public enum DeviceClass
    {
        ImagingPrinter = 1664,
        PeripheralNonKeyboardNonPointing = 1280,
        PhoneSmart = 524,
        Uncategorized = 7936,
    }

    public enum BondState
    {
        None = 10,
        Bonding = 11,
        Bonded = 12,
    }

    public class BluetoothClass : Java.Lang.Object
    {
        public BluetoothClass(MajorClass majorDeviceClass, DeviceClass deviceClass)
        {
            MajorDeviceClass = majorDeviceClass;
            DeviceClass = deviceClass;
        }

        public MajorClass MajorDeviceClass { get; }

        public DeviceClass DeviceClass { get; }
    }

    /// <summary>The phone's Bluetooth adapter: enabled, with the devices the host example paired.</summary>
    public sealed class BluetoothAdapter : Java.Lang.Object
    {
        static BluetoothAdapter _default = new BluetoothAdapter();
        readonly List<BluetoothDevice> _bonded = new List<BluetoothDevice>();

        /// <summary>The adapter (null when the host example says the phone has none).</summary>
        public static BluetoothAdapter DefaultAdapter => _default;

        public static void SetDefaultAdapter(BluetoothAdapter adapter) => _default = adapter;

        public const string ActionStateChanged = "android.bluetooth.adapter.action.STATE_CHANGED";
        public const string ActionRequestEnable = "android.bluetooth.adapter.action.REQUEST_ENABLE";

        public bool IsEnabled { get; set; } = true;

        public bool IsDiscovering { get; private set; }

        public string Name { get; set; } = "StandIn";

        public string Address { get; set; } = "02:00:00:00:00:00";

        public ICollection<BluetoothDevice> BondedDevices
        {
            get
            {
                lock (_bonded)
                {
                    return _bonded.ToArray();
                }
            }
        }

        /// <summary>Pairs a device (the host example's Bluetooth printers and scanners).</summary>
        public void Pair(BluetoothDevice device)
        {
            lock (_bonded)
            {
                _bonded.RemoveAll(d => d.Address == device.Address);
                _bonded.Add(device);
            }
        }

        /// <summary>
        /// Switches at once and sends no ActionStateChanged broadcast in this stub. On Android,
        /// enabling and disabling happen asynchronously and are announced by that broadcast.
        /// </summary>
        public bool Enable()
        {
            IsEnabled = true;
            return true;
        }

        public bool Disable()
        {
            IsEnabled = false;
            return true;
        }

        /// <summary>
        /// Only sets the flag in this stub: no ActionFound broadcasts are sent and discovery never
        /// ends by itself. Android reports found devices by broadcast and ends discovery on its
        /// own.
        /// </summary>
        public bool StartDiscovery()
        {
            IsDiscovering = true;
            return true;
        }

        public bool CancelDiscovery()
        {
            IsDiscovering = false;
            return true;
        }

        /// <summary>
        /// An address that was never paired gives a device with no connector, so connecting to it
        /// always throws. The address is not checked in this stub, unlike Android, which throws
        /// IllegalArgumentException for a malformed address.
        /// </summary>
        public BluetoothDevice GetRemoteDevice(string address)
        {
            lock (_bonded)
            {
                return _bonded.Find(d => d.Address == address) ?? new BluetoothDevice(address, null, new BluetoothClass(MajorDeviceClass.Uncategorized, DeviceClass.Uncategorized), null);
            }
        }
    }

    public sealed class BluetoothDevice : Java.Lang.Object
    {
        public const string ActionFound = "android.bluetooth.device.action.FOUND";
        public const string ActionAclConnected = "android.bluetooth.device.action.ACL_CONNECTED";
        public const string ActionAclDisconnected = "android.bluetooth.device.action.ACL_DISCONNECTED";
        public const string ExtraDevice = "android.bluetooth.device.extra.DEVICE";

        readonly Func<Java.Util.UUID, Stream> _connector;

        /// <summary>A device; connector gives the stream a socket to the service reads and writes (null: connecting fails).</summary>
        public BluetoothDevice(string address, string name, BluetoothClass bluetoothClass, Func<Java.Util.UUID, Stream> connector)
        {
            Address = address;
            Name = name;
            BluetoothClass = bluetoothClass;
            _connector = connector;
        }

        public string Address { get; }

        public string Name { get; }

        public BluetoothClass BluetoothClass { get; }

        /// <summary>
        /// Always Bonded in this stub, even for a device from GetRemoteDevice that was never
        /// paired. Android reports the device's actual bond state.
        /// </summary>
        public BondState BondState => BondState.Bonded;

        /// <summary>The service UUIDs the device offers (the host example gives them; SPP when none).</summary>
        public IList<Java.Util.UUID> ServiceUuids { get; } = new List<Java.Util.UUID> { Java.Util.UUID.FromString("00001101-0000-1000-8000-00805F9B34FB") };

        public Android.OS.ParcelUuid[] GetUuids() => ServiceUuids.Select(u => new Android.OS.ParcelUuid(u)).ToArray();

        /// <summary>Starts a service discovery; the UUIDs are known at once here.</summary>
        public bool FetchUuidsWithSdp() => BluetoothAdapter.DefaultAdapter?.IsEnabled == true;

        public BluetoothSocket CreateRfcommSocketToServiceRecord(Java.Util.UUID uuid) => new BluetoothSocket(this, uuid, _connector);

        /// <summary>
        /// Secure and insecure sockets behave the same in this stub. On Android the insecure
        /// variant connects without authenticating or encrypting the link.
        /// </summary>
        public BluetoothSocket CreateInsecureRfcommSocketToServiceRecord(Java.Util.UUID uuid) => CreateRfcommSocketToServiceRecord(uuid);

        public override string ToString() => Address;
    }

    public sealed class BluetoothSocket : Java.Lang.Object, Java.IO.ICloseable
    {
        readonly Java.Util.UUID _uuid;
        readonly Func<Java.Util.UUID, Stream> _connector;
        Stream _stream;

        internal BluetoothSocket(BluetoothDevice device, Java.Util.UUID uuid, Func<Java.Util.UUID, Stream> connector)
        {
            RemoteDevice = device;
            _uuid = uuid;
            _connector = connector;
        }

        public BluetoothDevice RemoteDevice { get; }

        public bool IsConnected => _stream != null;

        public Stream InputStream => _stream ?? throw new Java.IO.IOException("socket not connected");

        public Stream OutputStream => _stream ?? throw new Java.IO.IOException("socket not connected");

        /// <summary>Connects (blocking); fails as on a phone when the device does not answer.</summary>
        public void Connect()
        {
            var stream = _connector?.Invoke(_uuid);
            if (stream == null || !BluetoothAdapter.DefaultAdapter?.IsEnabled == true)
            {
                throw new Java.IO.IOException("read failed, socket might closed or timeout, read ret: -1");
            }
            _stream = stream;
        }

        public void Close()
        {
            _stream?.Dispose();
            _stream = null;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Close();
            }
            base.Dispose(disposing);
        }
    }
}

namespace Android.Bluetooth
{
    /// <summary>
    /// A Bluetooth barcode scanner (serial port profile) for the host example: paired with the
    /// adapter, it sends each scanned code followed by CR LF to the app's socket.
    /// </summary>
    public sealed class BluetoothScannerHost
    {
        readonly ScannerStream _stream = new ScannerStream();

        public BluetoothScannerHost(string address, string name = "Barcode Scanner")
        {
            Device = new BluetoothDevice(address, name, new BluetoothClass(MajorDeviceClass.Peripheral, DeviceClass.PeripheralNonKeyboardNonPointing), uuid => _stream);
            BluetoothAdapter.DefaultAdapter?.Pair(Device);
        }

        public BluetoothDevice Device { get; }

        /// <summary>The scanner reads a code: the app's socket receives it with CR LF.</summary>
        public void Scan(string code) => _stream.Feed(System.Text.Encoding.ASCII.GetBytes(code + "\r\n"));

        /// <summary>What the app wrote to the scanner (configuration commands).</summary>
        public byte[] Written => _stream.Written;

        sealed class ScannerStream : Stream
        {
            readonly System.Collections.Concurrent.BlockingCollection<byte> _incoming = new System.Collections.Concurrent.BlockingCollection<byte>();
            readonly MemoryStream _written = new MemoryStream();

            public byte[] Written
            {
                get
                {
                    lock (_written)
                    {
                        return _written.ToArray();
                    }
                }
            }

            public void Feed(byte[] data)
            {
                foreach (var b in data)
                {
                    _incoming.Add(b);
                }
            }

            public override bool CanRead => true;

            public override bool CanSeek => false;

            public override bool CanWrite => true;

            public override long Length => throw new NotSupportedException();

            public override long Position { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }

            public override void Flush()
            {
            }

            /// <summary>Blocks until the scanner sends at least one byte.</summary>
            public override int Read(byte[] buffer, int offset, int count) => Read(buffer, offset, count, System.Threading.CancellationToken.None);

            int Read(byte[] buffer, int offset, int count, System.Threading.CancellationToken token)
            {
                if (count == 0)
                {
                    return 0;
                }
                var read = 0;
                buffer[offset + read++] = _incoming.Take(token);
                while (read < count && _incoming.TryTake(out var next))
                {
                    buffer[offset + read++] = next;
                }
                return read;
            }

            public override System.Threading.Tasks.Task<int> ReadAsync(byte[] buffer, int offset, int count, System.Threading.CancellationToken cancellationToken)
            {
                return System.Threading.Tasks.Task.Run(() => Read(buffer, offset, count, cancellationToken), cancellationToken);
            }

            public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();

            public override void SetLength(long value) => throw new NotSupportedException();

            public override void Write(byte[] buffer, int offset, int count)
            {
                lock (_written)
                {
                    _written.Write(buffer, offset, count);
                }
            }
        }
    }
}
