// Stand-in for the Datalogic SDK written for this project (Com.Datalogic.Decode, its configuration,
// Com.Datalogic.Device.Configuration): the decoder of a Datalogic device. The app stores the
// intent-wedge settings; when the host example scans with DatalogicScanner.Scan the barcode is sent
// as the configured broadcast (or typed into the focused view with the keyboard wedge).
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Runtime;

namespace Com.Datalogic.Device
{
    public class DeviceException : Java.Lang.Exception
    {
        public DeviceException(string message) : base(message)
        {
        }
    }
}

namespace Com.Datalogic.Decode
{
    public class DecodeException : Com.Datalogic.Device.DeviceException
    {
        public DecodeException(string message) : base(message)
        {
        }
    }

    public interface IReadListener : IJavaObject
    {
        void OnRead(IDecodeResult decodeResult);
    }

    public interface IDecodeResult : IJavaObject
    {
        string Text { get; }

        BarcodeID BarcodeID { get; }
    }

    public enum BarcodeID
    {
        Unknown = 0,
        Codabar,
        Ean8,
        Ean13,
        Code39,
        Interleaved25,
        Industrial25,
        Code93,
        Code128,
        Gs1128,
        Pdf417,
        DataMatrix,
        Qrcode,
        Upca,
    }

    /// <summary>The device's decoder; the settings stored through ScannerProperties are the device's.</summary>
    public class BarcodeManager : Java.Lang.Object
    {
        readonly List<IReadListener> _listeners = new List<IReadListener>();
        static readonly List<BarcodeManager> _managers = new List<BarcodeManager>();

        public BarcodeManager()
        {
            lock (_managers)
            {
                _managers.Add(this);
            }
        }

        internal static List<BarcodeManager> Alive
        {
            get
            {
                lock (_managers)
                {
                    return new List<BarcodeManager>(_managers);
                }
            }
        }

        internal IEnumerable<IReadListener> Listeners => _listeners.ToArray();

        public int AddReadListener(IReadListener listener)
        {
            _listeners.Add(listener);
            return 0;
        }

        public int RemoveReadListener(IReadListener listener)
        {
            _listeners.Remove(listener);
            return 0;
        }

        /// <summary>
        /// StartDecode and StopDecode return 0 and do nothing here. In the Datalogic SDK they start
        /// and stop a scan. Here a barcode arrives only when DatalogicScanner.Scan is called.
        /// </summary>
        public int StartDecode() => 0;

        public int StopDecode() => 0;

        public int Release()
        {
            lock (_managers)
            {
                _managers.Remove(this);
            }
            return 0;
        }

        protected override void Dispose(bool disposing)
        {
            Release();
            base.Dispose(disposing);
        }
    }

    internal sealed class DecodeResult : Java.Lang.Object, IDecodeResult
    {
        public DecodeResult(string text, BarcodeID id)
        {
            Text = text;
            BarcodeID = id;
        }

        public string Text { get; }

        public BarcodeID BarcodeID { get; }
    }
}

namespace Com.Datalogic.Decode.Configuration
{
    public enum IntentDeliveryMode
    {
        StartActivity = 0,
        StartService = 1,
        Broadcast = 2,
    }

    /// <summary>A setting of the device; Set changes it in the edited copy until Store.</summary>
    public class Property<T> : Java.Lang.Object
    {
        public Property(T value)
        {
            Value = value;
        }

        public T Value { get; private set; }

        public void Set(T value) => Value = value;

        public T Get() => Value;
    }

    public class BooleanProperty : Property<bool>
    {
        public BooleanProperty(bool value) : base(value)
        {
        }
    }

    public class TextProperty : Property<string>
    {
        public TextProperty(string value) : base(value)
        {
        }
    }

    public class EnumProperty<T> : Property<T>
    {
        public EnumProperty(T value) : base(value)
        {
        }
    }

    public class KeyboardWedge : Java.Lang.Object
    {
        public BooleanProperty Enable { get; } = new BooleanProperty(true);
    }

    public class IntentWedge : Java.Lang.Object
    {
        public BooleanProperty Enable { get; } = new BooleanProperty(false);

        public TextProperty Action { get; } = new TextProperty("com.datalogic.decodewedge.decode_action");

        public TextProperty Category { get; } = new TextProperty("com.datalogic.decodewedge.decode_category");

        public EnumProperty<IntentDeliveryMode> DeliveryMode { get; } = new EnumProperty<IntentDeliveryMode>(IntentDeliveryMode.StartActivity);
    }

    /// <summary>The scanner settings of the device.</summary>
    public class ScannerProperties : Java.Lang.Object
    {
        internal static ScannerProperties Device { get; private set; } = new ScannerProperties();

        public KeyboardWedge KeyboardWedge { get; } = new KeyboardWedge();

        public IntentWedge IntentWedge { get; } = new IntentWedge();

        /// <summary>A copy of the device's settings to edit.</summary>
        public static ScannerProperties Edit(Com.Datalogic.Decode.BarcodeManager manager)
        {
            // The manager argument is ignored, and only the keyboard-wedge and intent-wedge
            // settings are copied. The SDK's ScannerProperties carries the device's whole scanner
            // configuration.
            var copy = new ScannerProperties();
            copy.KeyboardWedge.Enable.Set(Device.KeyboardWedge.Enable.Value);
            copy.IntentWedge.Enable.Set(Device.IntentWedge.Enable.Value);
            copy.IntentWedge.Action.Set(Device.IntentWedge.Action.Value);
            copy.IntentWedge.Category.Set(Device.IntentWedge.Category.Value);
            copy.IntentWedge.DeliveryMode.Set(Device.IntentWedge.DeliveryMode.Value);
            return copy;
        }

        /// <summary>Writes the edited settings to the device.</summary>
        public int Store(Com.Datalogic.Decode.BarcodeManager manager, bool save)
        {
            // The manager and save arguments are ignored, and 0 is always returned. This object
            // simply becomes the device settings, so later Set calls on it change what Scan reads
            // without another Store. In the SDK, save chooses whether the settings are kept
            // permanently.
            Device = this;
            return 0;
        }
    }
}

namespace Com.Datalogic.Device.Configuration
{
    public enum PropertyID
    {
        None = 0,
    }
}

namespace Com.Datalogic
{
    /// <summary>The host example's side of the Datalogic device.</summary>
    public static class DatalogicScanner
    {
        public const string ExtraBarcodeString = "com.datalogic.decode.intentwedge.barcode_string";
        public const string ExtraBarcodeType = "com.datalogic.decode.intentwedge.barcode_type";
        public const string ExtraBarcodeData = "com.datalogic.decode.intentwedge.barcode_data";

        /// <summary>
        /// Scans a barcode: read listeners get it, and with the intent wedge enabled the configured
        /// intent is delivered (type is the Datalogic symbology name, e.g. "EAN13", "CODE128").
        /// </summary>
        public static void Scan(string data, string type = "CODE128")
        {
            Com.Datalogic.Decode.BarcodeID id;
            if (!Enum.TryParse(type.Replace("_", string.Empty), true, out id))
            {
                id = Com.Datalogic.Decode.BarcodeID.Unknown;
            }
            foreach (var manager in Com.Datalogic.Decode.BarcodeManager.Alive)
            {
                foreach (var listener in manager.Listeners)
                {
                    listener.OnRead(new Com.Datalogic.Decode.DecodeResult(data, id));
                }
            }
            var wedge = Com.Datalogic.Decode.Configuration.ScannerProperties.Device.IntentWedge;
            if (!wedge.Enable.Value)
            {
                return;
            }
            var intent = new Intent(wedge.Action.Value);
            intent.AddCategory(wedge.Category.Value);
            intent.PutExtra(ExtraBarcodeString, data);
            intent.PutExtra(ExtraBarcodeType, type);
            intent.PutExtra(ExtraBarcodeData, System.Text.Encoding.UTF8.GetBytes(data));
            var context = Android.App.Application.Context;
            switch (wedge.DeliveryMode.Value)
            {
                case Com.Datalogic.Decode.Configuration.IntentDeliveryMode.Broadcast:
                    context.SendBroadcast(intent);
                    break;
                case Com.Datalogic.Decode.Configuration.IntentDeliveryMode.StartService:
                    context.StartService(intent);
                    break;
                default:
                    context.StartActivity(intent);
                    break;
            }
        }
    }
}
