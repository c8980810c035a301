using JalvaNex.Plugins.Barcode.Common;
using JalvaNex.Plugins.Barcode.Scanners;
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Android.Bluetooth;
using Java.Util;

namespace JalvaNex.Plugins.Barcode.Droid.Bluetooth
{
    public class BluetoothSppScannerProvider : ScannerProvider
    {
        /// <summary>
        /// Static, so every instance shares one socket, and Dispose on any instance closes it.
        /// </summary>
        public static BluetoothSocket _socket;

        private CancellationTokenSource _cancelTokenSource;
        private Stream _inStream;

        private const string TerminatorRegexMatchPattern = @"[\u000A\u000D]+";
        /// <summary>
        /// Broader than the terminator set: VT, FF, NEL and the Unicode line and paragraph
        /// separators are also stripped from anywhere in the barcode.
        /// </summary>
        private const string CleanBarcodeRegexPattern = @"[\u000A\u000B\u000C\u000D\u2028\u2029\u0085]+";
        private readonly UUID SPP_UUID = UUID.FromString("00001101-0000-1000-8000-00805F9B34FB");

        #region Properties

        [ScannerProviderConfiguration]
        protected string BluetoothDeviceMacAddress
        {
            get;
            private set;
        }

        [ScannerProviderConfiguration]
        protected int PairingRetries
        {
            get;
            private set;
        } = 1; // By default, just 1 retry

        [ScannerProviderConfiguration]
        protected int DelayBetweenRetries
        {
            get;
            private set;
        } = 100; // 100 ms delay between retries

        [ScannerProviderConfiguration]
        protected bool KeepConnectionAlive
        {
            get;
            private set;
        } = true; // By default, Bluetooth connection is maintained after scanner is disabled so that it doesn't need to connect when enabling.

        public override string Description
        {
            get;
            set;
        } = "Bluetooth SPP";

        public override ScannerFeaturesEnum Features => ScannerFeaturesEnum.PassiveScan;
        public override ScannerSourceEnum Source => ScannerSourceEnum.BluetoothSPP;

        protected bool SocketIsConnected => _socket != null && _socket.IsConnected;

        #endregion


        #region Constructors

        public BluetoothSppScannerProvider() : base() { }
        ~BluetoothSppScannerProvider() { Dispose(); }

        #endregion


        #region Interface

        public override Task CancelScanAsync()
        {
            // Not supported, do nothing
            return Task.FromResult(true);
        }

        public override Task DisableAsync()
        {
            // When the connection is kept alive, the socket and reader task stay up while
            // disabled.
            if (!KeepConnectionAlive)
                Dispose();

            return base.DisableAsync(); // Keep connection alive so that it doesn't have to connect next time.
        }

        public override async Task EnableAsync()
        {
            try
            {
                await base.EnableAsync();

                // With KeepConnectionAlive and a live socket, nothing is reconnected and the
                // reader from the earlier enable keeps running.
                if (!KeepConnectionAlive || !SocketIsConnected)
                {
                    var adapter = BluetoothAdapter.DefaultAdapter;
                    if (adapter == null)
                    {
                        await Listener.OnScannerEnableErrorAsync(this, new InvalidOperationException("No Bluetooth adapter found."));
                        return;
                    }
                    else if (!adapter.IsEnabled)
                    {
                        await Listener.OnScannerEnableErrorAsync(this, new InvalidOperationException("Bluetooth adapter is not enabled."));
                        return;
                    }

                    // Exact, case-sensitive string match against the paired devices only; unpaired
                    // devices are never found.
                    var device = adapter.BondedDevices.FirstOrDefault(bd => bd.Address == BluetoothDeviceMacAddress);
                    if (device == null)
                    {
                        await Listener.OnScannerEnableErrorAsync(this, new InvalidOperationException($"The device with the address '{BluetoothDeviceMacAddress}' was not found."));
                        return;
                    }

                    device.FetchUuidsWithSdp(); // IMPORTANT: this is a blocking call but required so that GetUuids() returns the device's actual (and not the database cached) UUIDs.

                    if (device.GetUuids()?.Any(a => a.Uuid.ToString() == SPP_UUID.ToString()) == true)
                    {
                        // Android discovery slows down RFCOMM connections, so it is stopped before
                        // connecting.
                        adapter.CancelDiscovery();

                        _socket = device.CreateRfcommSocketToServiceRecord(SPP_UUID);

                        await ConnectSocketAsync(_socket); // This is a blocking call and will only return on a successful connection or an exception.

                        // Check that the socket is connected before setting up the input stream.
                        if (_socket.IsConnected)
                        {
                            _inStream = _socket.InputStream;

                            _cancelTokenSource = new CancellationTokenSource();

                            // Not awaited: the reader runs for the life of the connection and
                            // stops through this token.
                            Task.Run(() => ReadBarcodeAsync(_cancelTokenSource.Token));

                            await Listener.OnScannerEnabledAsync(this);
                        }
                    }
                    else
                    {
                        await Listener.OnScannerEnableErrorAsync(this, new InvalidOperationException($"The device with the address '{BluetoothDeviceMacAddress}' does not offer the serial port service."));
                    }
                }
            }
            catch (Exception ex)
            {
                await Listener.OnScannerEnableErrorAsync(this, ex);
            }
        }

        /// <summary>
        /// Connects a socket to a device via SPP.
        /// </summary>
        /// <param name="socket">The <see cref="BluetoothSocket"/> to connect to the device with.</param>
        /// <param name="retries">
        /// Should be set to 0. Shouldn't be called by outside code. This is strickly for recursive calls, upon failure, to track retries.
        /// </param>
        /// <returns></returns>
        private async Task ConnectSocketAsync(BluetoothSocket socket, int retries = 0)
        {
            try
            {
                socket.Connect(); // This is a blocking call and will only return on a successful connection or an exception.
            }
            catch (Exception)
            {
                // retries counts failed attempts so far, so Connect runs at most PairingRetries +
                // 1 times. With the defaults that is two attempts 100 ms apart. The last exception
                // is rethrown to EnableAsync, which reports it as an enable error.
                if (retries == PairingRetries)
                {
                    throw;
                }
                else
                {
                    await Task.Delay(DelayBetweenRetries);
                    // A failed connect closes the socket, so each retry uses a new one.
                    _socket = socket.RemoteDevice.CreateRfcommSocketToServiceRecord(SPP_UUID);
                    await ConnectSocketAsync(_socket, ++retries);
                }
            }
        }

        private async Task ReadBarcodeAsync(CancellationToken ct)
        {
            try
            {
                var barcodeString = new StringBuilder("");

                while (!ct.IsCancellationRequested)
                {
                    // One byte per read, so a terminator is seen as soon as it arrives; each byte
                    // is decoded on its own.
                    byte[] buffer = new byte[1];

                    await _inStream.ReadAsync(buffer, 0, buffer.Length, ct);

                    // A read can complete after Dispose has cancelled; the byte is then dropped
                    // instead of being appended.
                    if (ct.IsCancellationRequested)
                    {
                        break;
                    }

                    var bufferString = Encoding.Default.GetString(buffer);
                    barcodeString.Append(bufferString);

                    // Only CR or LF ends a barcode. For "ABC\r\n", the CR flushes "ABC\r", which
                    // is cleaned to "ABC" and reported. The LF then leaves "\n", which is cleaned
                    // to empty and skipped.
                    if (Regex.IsMatch(bufferString, TerminatorRegexMatchPattern))
                    {
                        // Create a clean barcode string by removing any supposed invalid (control) characters.
                        var cleanBarcodeString = Regex.Replace(barcodeString.ToString(), CleanBarcodeRegexPattern, string.Empty);

                        if (!string.IsNullOrWhiteSpace(cleanBarcodeString))
                            await Listener.OnScanResultAsync(this, new ScanResult(cleanBarcodeString, Source, SymbologyEnum.OTHER));

                        barcodeString.Clear();
                    }
                }
            }
            catch (Exception ex)
            {
                // Dispose cancels the token before closing the stream, so read errors caused by
                // the teardown are not reported. Any other error is reported, and the link is torn
                // down so the next EnableAsync reconnects.
                if (!ct.IsCancellationRequested)
                {
                    await Listener.OnScanErrorAsync(this, ex);
                    Dispose();
                }
            }
        }

        public override Task ScanAsync()
        {
            // Not supported, do nothing.
            return Task.FromResult(true);
        }

        public override Task ScanContinuouslyAsync(TimeSpan delayBetweenScans)
        {
            // Not supported, do nothing.
            return Task.FromResult(true);
        }

        public override Task ToggleScanAsync(TimeSpan? delayBetweenScans = null)
        {
            // Not supported, do nothing.
            return Task.FromResult(true);
        }

        #endregion


        #region Methods

        public void Dispose()
        {
            // Cancel runs before the stream and socket are closed, so the reader treats the
            // resulting failure as a requested stop.
            if (_cancelTokenSource != null)
            {
                _cancelTokenSource.Cancel(throwOnFirstException: true);

                _cancelTokenSource.Dispose();
                _cancelTokenSource = null;
            }

            if (_inStream != null)
            {
                _inStream.Flush();
                _inStream.Close();
                _inStream.Dispose();
                _inStream = null;
            }

            if (_socket != null)
            {
                // Check if the Java object still has a valid reference.
                if (_socket.Handle != IntPtr.Zero)
                {
                    _socket.Close();
                    _socket.Dispose();
                }
                
                _socket = null;
            }
        }

        #endregion
    }
}
