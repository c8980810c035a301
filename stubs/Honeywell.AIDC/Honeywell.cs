// Stand-in for the Honeywell AIDC SDKs written for this project (Honeywell.AIDC.CrossPlatform and the
// Android binding Com.Honeywell.Aidc): the built-in scanner of a Honeywell device. The host example
// scans with HoneywellScanner.Scan; readers that are open, enabled and decoding receive the barcode.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.Content;
using Android.Runtime;

namespace Honeywell.AIDC.CrossPlatform
{
    /// <summary>Symbology ids of the cross-platform SDK.</summary>
    public static class BarcodeSymbologies
    {
        public const uint Codabar = 1;
        public const uint Code11 = 2;
        public const uint Code128 = 3;
        public const uint Code39 = 4;
        public const uint Code93 = 5;
        public const uint DataMatrix = 6;
        public const uint Ean13 = 7;
        public const uint Ean8 = 8;
        public const uint Gs1128 = 9;
        public const uint Interleaved2Of5 = 10;
        public const uint MicroPdf417 = 11;
        public const uint Qr = 12;
        public const uint Standard2Of5 = 13;
        public const uint Upca = 14;
        public const uint Pdf417 = 15;
    }

    public class BarcodeDataArgs : EventArgs
    {
        public BarcodeDataArgs(string data, uint symbologyType)
        {
            Data = data;
            SymbologyType = symbologyType;
            TimeStamp = DateTime.Now;
        }

        public string Data { get; }

        public uint SymbologyType { get; }

        /// <summary>
        /// Gives the id number as text here, e.g. "3" for Code128, where the SDK gives the
        /// symbology's name.
        /// </summary>
        public string SymbologyName => SymbologyType.ToString();

        public DateTime TimeStamp { get; }
    }

    /// <summary>The device's reader as the cross-platform SDK shows it.</summary>
    public class BarcodeReader : IDisposable
    {
        static readonly List<BarcodeReader> _open = new List<BarcodeReader>();

        public BarcodeReader()
        {
        }

        public BarcodeReader(string scannerName)
        {
            ScannerName = scannerName;
        }

        public string ScannerName { get; }

        public bool IsReaderOpened { get; private set; }

        public bool IsEnabled { get; private set; }

        public bool IsTriggerOn { get; private set; }

        public event EventHandler<BarcodeDataArgs> BarcodeDataReady;

        public Task OpenAsync()
        {
            IsReaderOpened = true;
            lock (_open)
            {
                _open.Add(this);
            }
            return Task.CompletedTask;
        }

        public Task CloseAsync()
        {
            IsReaderOpened = false;
            lock (_open)
            {
                _open.Remove(this);
            }
            return Task.CompletedTask;
        }

        public Task EnableAsync(bool enable)
        {
            IsEnabled = enable;
            return Task.CompletedTask;
        }

        /// <summary>
        /// Only records the flag here. No scan starts until HoneywellScanner.Scan delivers one, and
        /// Deliver turns the flag off again.
        /// </summary>
        public Task SoftwareTriggerAsync(bool on)
        {
            IsTriggerOn = on;
            return Task.CompletedTask;
        }

        public void Dispose()
        {
            IsReaderOpened = false;
            lock (_open)
            {
                _open.Remove(this);
            }
        }

        /// <summary>Delivers a scanned barcode to the open, enabled readers (the user pulls the hardware trigger or the app's software trigger is on).</summary>
        internal static int Deliver(string data, uint symbology)
        {
            List<BarcodeReader> readers;
            lock (_open)
            {
                readers = _open.Where(r => r.IsEnabled).ToList();
            }
            foreach (var reader in readers)
            {
                reader.IsTriggerOn = false;
                reader.BarcodeDataReady?.Invoke(reader, new BarcodeDataArgs(data, symbology));
            }
            return readers.Count;
        }
    }
}

namespace Com.Honeywell.Aidc
{
    public class AidcException : Java.Lang.Exception
    {
        public AidcException(string message) : base(message)
        {
        }
    }

    public class ScannerNotClaimedException : AidcException
    {
        public ScannerNotClaimedException(string message) : base(message)
        {
        }
    }

    public class ScannerUnavailableException : AidcException
    {
        public ScannerUnavailableException(string message) : base(message)
        {
        }
    }

    public class UnsupportedPropertyException : AidcException
    {
        public UnsupportedPropertyException(string message) : base(message)
        {
        }
    }

    public class InvalidScannerNameException : AidcException
    {
        public InvalidScannerNameException(string message) : base(message)
        {
        }
    }

    /// <summary>Connects to the device's AIDC service; the callback gets the manager once it is created.</summary>
    public class AidcManager : Java.Lang.Object
    {
        AidcManager()
        {
        }

        public static void Create(Context context, ICreatedCallback callback)
        {
            var manager = new AidcManager();
            // The callback is posted to the main looper at once, and creation never fails here.
            // Close does nothing.
            new Android.OS.Handler(Android.OS.Looper.MainLooper).Post(() => callback.OnCreated(manager));
        }

        public BarcodeReader CreateBarcodeReader() => new BarcodeReader();

        /// <summary>
        /// The name is ignored here, so InvalidScannerNameException is never thrown, as the Android
        /// SDK does for an unknown scanner name.
        /// </summary>
        public BarcodeReader CreateBarcodeReader(string name) => new BarcodeReader();

        public void Close()
        {
        }

        public interface ICreatedCallback : IJavaObject
        {
            void OnCreated(AidcManager aidcManager);
        }
    }

    public class BarcodeReadEvent : Java.Lang.Object
    {
        public BarcodeReadEvent(string barcodeData, string codeId, string aimId)
        {
            BarcodeData = barcodeData;
            CodeId = codeId;
            AimId = aimId;
            Timestamp = DateTime.Now.ToString("o");
        }

        public string BarcodeData { get; }

        public string CodeId { get; }

        public string AimId { get; }

        public string Timestamp { get; }

    }

    public class BarcodeFailureEvent : Java.Lang.Object
    {
        public string Timestamp { get; } = DateTime.Now.ToString("o");
    }

    public class TriggerStateChangeEvent : Java.Lang.Object
    {
        public TriggerStateChangeEvent(bool state)
        {
            State = state;
        }

        public bool State { get; }
    }

    /// <summary>The device's reader: claimed by one app, it decodes while Decode(true) (or the trigger, in automatic control).</summary>
    public class BarcodeReader : Java.Lang.Object
    {
        public const string PropertyTriggerControlMode = "TRIG_CONTROL_MODE";
        public const string TriggerControlModeAutoControl = "autoControl";
        public const string TriggerControlModeClientControl = "clientControl";
        public const string TriggerControlModeDisable = "disable";

        static readonly List<BarcodeReader> _readers = new List<BarcodeReader>();
        readonly List<IBarcodeListener> _barcodeListeners = new List<IBarcodeListener>();
        readonly List<ITriggerListener> _triggerListeners = new List<ITriggerListener>();
        readonly Dictionary<string, object> _properties = new Dictionary<string, object> { { PropertyTriggerControlMode, TriggerControlModeAutoControl } };
        bool _claimed;
        bool _decoding;

        internal BarcodeReader()
        {
            lock (_readers)
            {
                _readers.Add(this);
            }
        }

        internal static List<BarcodeReader> Claimed
        {
            get
            {
                lock (_readers)
                {
                    return _readers.Where(r => r._claimed).ToList();
                }
            }
        }

        public bool IsDecoding => _decoding;

        bool ClientControl => (_properties[PropertyTriggerControlMode] as string) == TriggerControlModeClientControl;

        public void AddBarcodeListener(IBarcodeListener listener) => _barcodeListeners.Add(listener);

        public void RemoveBarcodeListener(IBarcodeListener listener) => _barcodeListeners.Remove(listener);

        public void AddTriggerListener(ITriggerListener listener) => _triggerListeners.Add(listener);

        public void RemoveTriggerListener(ITriggerListener listener) => _triggerListeners.Remove(listener);

        /// <summary>
        /// Any property name is accepted here, while the Android SDK throws
        /// UnsupportedPropertyException for names it does not know.
        /// </summary>
        public void SetProperty(string name, string value) => _properties[name] = value;

        public void SetProperty(string name, bool value) => _properties[name] = value;

        public void SetProperty(string name, int value) => _properties[name] = value;

        public void SetProperties(IDictionary<string, Java.Lang.Object> properties)
        {
            foreach (var property in properties)
            {
                _properties[property.Key] = property.Value?.ToString();
            }
        }

        /// <summary>
        /// Always succeeds here, while the Android SDK throws ScannerUnavailableException when
        /// another app holds the scanner.
        /// </summary>
        public void Claim() => _claimed = true;

        public void Release()
        {
            _claimed = false;
            _decoding = false;
        }

        void EnsureClaimed()
        {
            if (!_claimed)
            {
                throw new ScannerNotClaimedException("Scanner not claimed");
            }
        }

        /// <summary>
        /// Aim and Light only check the claim and have no other effect here.
        /// </summary>
        public void Aim(bool on) => EnsureClaimed();

        public void Light(bool on) => EnsureClaimed();

        public void Decode(bool on)
        {
            EnsureClaimed();
            _decoding = on;
        }

        public void SoftwareTrigger(bool state) => Decode(state);

        public void Close()
        {
            Release();
            lock (_readers)
            {
                _readers.Remove(this);
            }
        }

        internal void Trigger(bool pressed)
        {
            foreach (var listener in _triggerListeners.ToList())
            {
                listener.OnTriggerEvent(new TriggerStateChangeEvent(pressed));
            }
            if (!ClientControl)
            {
                _decoding = pressed;
            }
        }

        internal bool Read(string data, string codeId)
        {
            if (!_decoding)
            {
                return false;
            }
            _decoding = false;
            foreach (var listener in _barcodeListeners.ToList())
            {
                // The AIM id is built from the code id here, e.g. "]j0" for the default "j",
                // rather than from the symbology's AIM letter.
                listener.OnBarcodeEvent(new BarcodeReadEvent(data, codeId, "]" + codeId + "0"));
            }
            return true;
        }

        public interface IBarcodeListener : IJavaObject
        {
            /// <summary>
            /// OnFailureEvent is never called here, because no failed read is ever produced.
            /// </summary>
            void OnBarcodeEvent(BarcodeReadEvent barcodeReadEvent);

            void OnFailureEvent(BarcodeFailureEvent barcodeFailureEvent);
        }

        public interface ITriggerListener : IJavaObject
        {
            void OnTriggerEvent(TriggerStateChangeEvent triggerStateChangeEvent);
        }
    }
}

namespace Honeywell.AIDC
{
    /// <summary>
    /// The host example's side of the Honeywell device: scanning presses the trigger, the reader
    /// (Android SDK) or the enabled readers (cross-platform SDK) read the barcode, and the trigger is released.
    /// </summary>
    public static class HoneywellScanner
    {
        /// <summary>Scans a barcode; returns how many readers received it.</summary>
        public static int Scan(string data, uint symbology = Honeywell.AIDC.CrossPlatform.BarcodeSymbologies.Code128, string codeId = "j")
        {
            var count = 0;
            foreach (var reader in Com.Honeywell.Aidc.BarcodeReader.Claimed)
            {
                reader.Trigger(true);
                if (reader.Read(data, codeId))
                {
                    count++;
                }
                reader.Trigger(false);
            }
            return count + Honeywell.AIDC.CrossPlatform.BarcodeReader.Deliver(data, symbology);
        }

        /// <summary>Presses or releases the hardware trigger of the claimed readers.</summary>
        public static void Trigger(bool pressed)
        {
            foreach (var reader in Com.Honeywell.Aidc.BarcodeReader.Claimed)
            {
                reader.Trigger(pressed);
            }
        }
    }
}
