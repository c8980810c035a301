// Stand-in for Mono.Android written for this project: android.os (bundles keep their values,
// handlers post to the main looper, which the host example pumps or which runs posts inline).
using System;
using System.Collections.Generic;
using System.Threading;
using Android.Runtime;

namespace Android.OS
{
    public enum BuildVersionCodes
    {
        Base = 1,
        JellyBean = 16,
        JellyBeanMr1 = 17,
        JellyBeanMr2 = 18,
        Kitkat = 19,
        Lollipop = 21,
        LollipopMr1 = 22,
        M = 23,
        N = 24,
        NMr1 = 25,
        O = 26,
        OMr1 = 27,
        P = 28,
        Q = 29,
        R = 30,
        S = 31,
        Tiramisu = 33,
    }

    public static class Build
    {
        public static string Manufacturer { get; set; } = "StandIn";

        public static string Model { get; set; } = "StandIn";

        public static string Brand { get; set; } = "StandIn";

        public static string Device { get; set; } = "standin";

        public static string Product { get; set; } = "standin";

        public static string Serial { get; set; } = "STANDIN0001";

        public static string Id { get; set; } = "STANDIN";

        public static string Display { get; set; } = "StandIn";

        public static string Hardware { get; set; } = "standin";

        public static string GetSerial() => Serial;

        public static class VERSION
        {
            /// <summary>
            /// All Build values are settable here, where Android fixes them by device. SdkInt
            /// defaults to P, so version checks take their API 28 branch unless the host changes
            /// it.
            /// </summary>
            public static BuildVersionCodes SdkInt { get; set; } = BuildVersionCodes.P;

            public static string Release { get; set; } = "9";

            public static string Sdk => ((int)SdkInt).ToString();
        }
    }

    public interface IParcelable : IJavaObject
    {
        int DescribeContents();

        void WriteToParcel(Parcel dest, [GeneratedEnum] ParcelableWriteFlags flags);
    }

    public interface IParcelableCreator : IJavaObject
    {
        Java.Lang.Object CreateFromParcel(Parcel source);

        Java.Lang.Object[] NewArray(int size);
    }

    [Flags]
    public enum ParcelableWriteFlags
    {
        None = 0,
        ReturnValue = 1,
    }

    /// <summary>A parcel: values written in order and read back in the same order.</summary>
    public sealed class Parcel : Java.Lang.Object
    {
        readonly List<object> _values = new List<object>();
        /// <summary>
        /// Positions count written values, not bytes as on Android, so SetDataPosition must be
        /// given a value index, such as 0 to read from the start.
        /// </summary>
        int _position;

        public static Parcel Obtain() => new Parcel();

        public void Recycle()
        {
            _values.Clear();
            _position = 0;
        }

        public int DataPosition() => _position;

        public void SetDataPosition(int pos) => _position = pos;

        public void WriteString(string val) => _values.Add(val);

        public void WriteInt(int val) => _values.Add(val);

        public void WriteLong(long val) => _values.Add(val);

        public void WriteDouble(double val) => _values.Add(val);

        public void WriteFloat(float val) => _values.Add(val);

        public void WriteByte(sbyte val) => _values.Add(val);

        public void WriteByteArray(byte[] b) => _values.Add(b);

        /// <summary>
        /// The parcelable object itself is stored, where Android flattens it. ReadParcelable
        /// returns the same instance and ignores its class loader.
        /// </summary>
        public void WriteParcelable(IParcelable p, ParcelableWriteFlags flags) => _values.Add(p);

        object Next() => _position < _values.Count ? _values[_position++] : null;

        public string ReadString() => (string)Next();

        public int ReadInt() => Convert.ToInt32(Next() ?? 0);

        public long ReadLong() => Convert.ToInt64(Next() ?? 0L);

        public double ReadDouble() => Convert.ToDouble(Next() ?? 0d);

        public float ReadFloat() => Convert.ToSingle(Next() ?? 0f);

        public sbyte ReadByte() => Convert.ToSByte(Next() ?? 0);

        public byte[] CreateByteArray() => (byte[])Next();

        public Java.Lang.Object ReadParcelable(Java.Lang.ClassLoader loader) => (Java.Lang.Object)Next();
    }

    /// <summary>Key/value bundle as activities and fragments keep their state and arguments.</summary>
    public class BaseBundle : Java.Lang.Object
    {
        protected readonly Dictionary<string, object> Values = new Dictionary<string, object>();

        public ICollection<string> KeySet() => Values.Keys;

        public int Size() => Values.Count;

        public bool IsEmpty => Values.Count == 0;

        public bool ContainsKey(string key) => Values.ContainsKey(key);

        public void Remove(string key) => Values.Remove(key);

        public void Clear() => Values.Clear();

        public Java.Lang.Object Get(string key)
        {
            object value;
            if (!Values.TryGetValue(key, out value) || value == null)
            {
                return null;
            }
            if (value is Java.Lang.Object javaObject)
            {
                return javaObject;
            }
            switch (value)
            {
                case string s: return new Java.Lang.String(s);
                case int i: return new Java.Lang.Integer(i);
                case long l: return new Java.Lang.Long(l);
                case bool b: return new Java.Lang.Boolean(b);
                case double d: return new Java.Lang.Double(d);
                case float f: return new Java.Lang.Float(f);
                default: return new Android.Runtime.JavaObjectWrapper(value);
            }
        }

        internal object Raw(string key)
        {
            object value;
            Values.TryGetValue(key, out value);
            return value;
        }

        T Read<T>(string key, T defaultValue)
        {
            object value;
            if (Values.TryGetValue(key, out value) && value is T typed)
            {
                return typed;
            }
            return defaultValue;
        }

        public void PutString(string key, string value) => Values[key] = value;

        public void PutInt(string key, int value) => Values[key] = value;

        public void PutLong(string key, long value) => Values[key] = value;

        public void PutBoolean(string key, bool value) => Values[key] = value;

        public void PutDouble(string key, double value) => Values[key] = value;

        public void PutByte(string key, sbyte value) => Values[key] = value;

        public sbyte GetByte(string key) => Read(key, (sbyte)0);

        public void PutFloat(string key, float value) => Values[key] = value;

        public void PutStringArray(string key, string[] value) => Values[key] = value;

        public void PutIntArray(string key, int[] value) => Values[key] = value;

        public void PutByteArray(string key, byte[] value) => Values[key] = value;

        public void PutStringArrayList(string key, IList<string> value) => Values[key] = value == null ? null : new List<string>(value);

        public string GetString(string key) => Read<string>(key, null);

        public string GetString(string key, string defaultValue) => Read(key, defaultValue);

        public int GetInt(string key) => Read(key, 0);

        public int GetInt(string key, int defaultValue) => Read(key, defaultValue);

        public long GetLong(string key) => Read(key, 0L);

        public long GetLong(string key, long defaultValue) => Read(key, defaultValue);

        public bool GetBoolean(string key) => Read(key, false);

        public bool GetBoolean(string key, bool defaultValue) => Read(key, defaultValue);

        public double GetDouble(string key) => Read(key, 0d);

        public double GetDouble(string key, double defaultValue) => Read(key, defaultValue);

        public float GetFloat(string key) => Read(key, 0f);

        public float GetFloat(string key, float defaultValue) => Read(key, defaultValue);

        public string[] GetStringArray(string key) => Read<string[]>(key, null);

        public int[] GetIntArray(string key) => Read<int[]>(key, null);

        public byte[] GetByteArray(string key) => Read<byte[]>(key, null);

        public IList<string> GetStringArrayList(string key) => Read<IList<string>>(key, null);
    }

    public sealed class Bundle : BaseBundle, IParcelable
    {
        public Bundle()
        {
        }

        public Bundle(Bundle b)
        {
            if (b != null)
            {
                PutAll(b);
            }
        }

        public void PutAll(Bundle bundle)
        {
            foreach (var key in bundle.KeySet())
            {
                Values[key] = bundle.Raw(key);
            }
        }

        public void PutBundle(string key, Bundle value) => Values[key] = value;

        public void PutParcelableArray(string key, IParcelable[] value) => Values[key] = value;

        public IParcelable[] GetParcelableArray(string key) => Raw(key) as IParcelable[];

        public Bundle GetBundle(string key) => Raw(key) as Bundle;

        public void PutParcelable(string key, IParcelable value) => Values[key] = value;

        public Java.Lang.Object GetParcelable(string key) => Raw(key) as Java.Lang.Object;

        public void PutSerializable(string key, Java.IO.ISerializable value) => Values[key] = value;

        public Java.IO.ISerializable GetSerializable(string key) => Raw(key) as Java.IO.ISerializable;

        public void PutCharSequence(string key, Java.Lang.ICharSequence value) => Values[key] = value?.ToString();

        public int DescribeContents() => 0;

        public void WriteToParcel(Parcel dest, ParcelableWriteFlags flags) => dest.WriteParcelable(this, flags);
    }

    /// <summary>The main thread's message loop. Posts run on the looper thread when one is pumping, else inline.</summary>
    public sealed class Looper : Java.Lang.Object
    {
        static readonly Looper _main = new Looper();
        [ThreadStatic]
        static Looper _current;
        readonly BlockingQueueLite _queue = new BlockingQueueLite();
        readonly LooperSynchronizationContext _context;

        Looper()
        {
            _context = new LooperSynchronizationContext(this);
        }

        public static Looper MainLooper => _main;

        public static Looper MyLooper() => _current ?? (System.Threading.Thread.CurrentThread.ManagedThreadId == _main.ThreadId ? _main : null);

        /// <summary>
        /// Android throws when a thread prepares a second looper; here the second call does
        /// nothing.
        /// </summary>
        public static void Prepare()
        {
            if (_current == null)
            {
                _current = new Looper();
            }
        }

        /// <summary>
        /// Makes the calling thread the UI thread: what awaits there goes on there, as on Android.
        /// </summary>
        public static void PrepareMainLooper()
        {
            _current = _main;
            _main.ThreadId = System.Threading.Thread.CurrentThread.ManagedThreadId;
            SynchronizationContext.SetSynchronizationContext(_main._context);
        }

        /// <summary>
        /// Returns a new Java.Lang.Thread on each read, not the thread the looper runs on as
        /// Android does.
        /// </summary>
        public Java.Lang.Thread Thread => new Java.Lang.Thread();

        internal int ThreadId { get; set; } = -1;

        /// <summary>True while a thread pumps this looper (the host example calls Loop or RunPending).</summary>
        internal bool IsPumped => ThreadId >= 0;

        internal void Post(Action action, long delayMillis)
        {
            _queue.Add(action, delayMillis);
        }

        internal void RemoveAll(Func<Action, bool> match) => _queue.Remove(match);

        /// <summary>
        /// Runs the messages that are due now on the calling thread, which is the looper's thread
        /// from then on (the host example and the tests call it between their steps); what they
        /// await goes on on this looper.
        /// </summary>
        public int RunPending()
        {
            ThreadId = System.Threading.Thread.CurrentThread.ManagedThreadId;
            var previous = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(_context);
            var count = 0;
            try
            {
                Action action;
                while ((action = _queue.TakeDue()) != null)
                {
                    action();
                    count++;
                }
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(previous);
            }
            return count;
        }

        public static void Loop()
        {
            // Falls back to the main looper when the calling thread has none, where Android
            // throws.
            var looper = MyLooper() ?? _main;
            looper.ThreadId = System.Threading.Thread.CurrentThread.ManagedThreadId;
            while (!looper._quit)
            {
                var action = looper._queue.Take(100);
                action?.Invoke();
            }
        }

        bool _quit;

        /// <summary>
        /// Only sets a flag that Loop checks between messages. Queued messages stay in the queue,
        /// while Android drops them.
        /// </summary>
        public void Quit() => _quit = true;

        /// <summary>Posts the continuations of what runs on the looper back to it.</summary>
        sealed class LooperSynchronizationContext : SynchronizationContext
        {
            readonly Looper _looper;

            public LooperSynchronizationContext(Looper looper)
            {
                _looper = looper;
            }

            public override void Post(SendOrPostCallback d, object state) => _looper.Post(() => d(state), 0);

            public override SynchronizationContext CreateCopy() => this;
        }

        sealed class BlockingQueueLite
        {
            readonly List<(DateTime due, Action action)> _items = new List<(DateTime, Action)>();

            public void Add(Action action, long delay)
            {
                lock (_items)
                {
                    _items.Add((DateTime.UtcNow.AddMilliseconds(delay), action));
                    Monitor.PulseAll(_items);
                }
            }

            public void Remove(Func<Action, bool> match)
            {
                lock (_items)
                {
                    _items.RemoveAll(i => match(i.action));
                }
            }

            public Action TakeDue()
            {
                lock (_items)
                {
                    for (var i = 0; i < _items.Count; i++)
                    {
                        if (_items[i].due <= DateTime.UtcNow)
                        {
                            var action = _items[i].action;
                            _items.RemoveAt(i);
                            return action;
                        }
                    }
                    return null;
                }
            }

            public Action Take(int waitMillis)
            {
                lock (_items)
                {
                    var action = TakeDue();
                    if (action == null)
                    {
                        Monitor.Wait(_items, waitMillis);
                    }
                    return action;
                }
            }
        }
    }

    public sealed class ParcelUuid : Java.Lang.Object, IParcelable
    {
        public ParcelUuid(Java.Util.UUID uuid)
        {
            Uuid = uuid;
        }

        public Java.Util.UUID Uuid { get; }

        public static ParcelUuid FromString(string uuid) => new ParcelUuid(Java.Util.UUID.FromString(uuid));

        public int DescribeContents() => 0;

        public void WriteToParcel(Parcel dest, ParcelableWriteFlags flags) => dest.WriteString(Uuid.ToString());

        public override string ToString() => Uuid.ToString();
    }

    public class Message : Java.Lang.Object
    {
        public int What { get; set; }

        public int Arg1 { get; set; }

        public int Arg2 { get; set; }

        public Java.Lang.Object Obj { get; set; }

        public Bundle Data { get; set; } = new Bundle();

        public static Message Obtain() => new Message();
    }

    /// <summary>Posts work to a looper. With no looper pumped, delayed posts run on a timer and others inline.</summary>
    public class Handler : Java.Lang.Object
    {
        readonly Looper _looper;
        readonly Action<Message> _callback;

        public Handler() : this(Looper.MyLooper() ?? Looper.MainLooper)
        {
        }

        public Handler(Looper looper)
        {
            _looper = looper ?? Looper.MainLooper;
        }

        public Handler(Action<Message> handler) : this()
        {
            _callback = handler;
        }

        public Looper Looper => _looper;

        public virtual void HandleMessage(Message msg) => _callback?.Invoke(msg);

        public bool Post(Action action) => PostDelayed(action, 0);

        public bool Post(Java.Lang.IRunnable r) => PostDelayed(r.Run, 0);

        public bool PostDelayed(Java.Lang.IRunnable r, long delayMillis) => PostDelayed(r.Run, delayMillis);

        /// <summary>
        /// Android always queues. Here, when no thread pumps the looper, an undelayed action runs
        /// at once on the caller's thread and a delayed one runs on a thread-pool thread; both
        /// cases return true.
        /// </summary>
        public bool PostDelayed(Action action, long delayMillis)
        {
            if (_looper.IsPumped)
            {
                _looper.Post(action, delayMillis);
            }
            else if (delayMillis <= 0)
            {
                action();
            }
            else
            {
                System.Threading.Tasks.Task.Delay(TimeSpan.FromMilliseconds(delayMillis)).ContinueWith(_ => action());
            }
            return true;
        }

        public void RemoveCallbacks(Action action) => _looper.RemoveAll(a => a == action);

        public void RemoveCallbacks(Java.Lang.IRunnable r) => _looper.RemoveAll(a => a.Target == r);

        /// <summary>
        /// The token is ignored and every queued action on the looper is removed, including other
        /// handlers' posts. Android removes everything only for a null token. Delayed posts running
        /// on a timer for an unpumped looper are not reached.
        /// </summary>
        public void RemoveCallbacksAndMessages(Java.Lang.Object token) => _looper.RemoveAll(a => true);

        public bool SendMessage(Message msg) => Post(() => HandleMessage(msg));

        public bool SendEmptyMessage(int what) => SendMessage(new Message { What = what });

        public bool SendEmptyMessageDelayed(int what, long delayMillis) => PostDelayed(() => HandleMessage(new Message { What = what }), delayMillis);

        public Message ObtainMessage(int what) => new Message { What = what };
    }

    public static class Process
    {
        public static int MyPid() => Environment.ProcessId;

        public static void KillProcess(int pid)
        {
            Android.App.ActivityThread.Current.KillProcess(pid);
        }
    }

    public sealed class SystemClock
    {
        static readonly System.Diagnostics.Stopwatch _boot = System.Diagnostics.Stopwatch.StartNew();

        /// <summary>
        /// Counts from when SystemClock is first initialised in this process, not from device boot.
        /// UptimeMillis gives the same value, where Android excludes deep sleep from it.
        /// </summary>
        public static long ElapsedRealtime() => _boot.ElapsedMilliseconds;

        public static long UptimeMillis() => _boot.ElapsedMilliseconds;

        public static void Sleep(long ms) => Thread.Sleep(TimeSpan.FromMilliseconds(ms));
    }

    public class CancellationSignal : Java.Lang.Object
    {
        public bool IsCanceled { get; private set; }

        public void Cancel() => IsCanceled = true;
    }

    public class Environment
    {
        public static string DirectoryDownloads = "Download";

        public static string DirectoryPictures = "Pictures";

        public static string DirectoryDcim = "DCIM";

        public static string DirectoryDocuments = "Documents";

        public static string MediaMounted = "mounted";

        /// <summary>
        /// Always reports mounted here; Android reports the real storage state.
        /// </summary>
        public static string ExternalStorageState => MediaMounted;

        public static Java.IO.File ExternalStorageDirectory => new Java.IO.File(System.IO.Path.Combine(Android.App.ActivityThread.Current.DataDirectory, "external"));

        public static Java.IO.File DataDirectory => new Java.IO.File(Android.App.ActivityThread.Current.DataDirectory);

        public static Java.IO.File GetExternalStoragePublicDirectory(string type) => new Java.IO.File(System.IO.Path.Combine(ExternalStorageDirectory.AbsolutePath, type ?? string.Empty));

        public static int ProcessId => System.Environment.ProcessId;
    }
}

namespace Android.Runtime
{
    /// <summary>Wraps a managed value handed where a Java object is expected.</summary>
    public sealed class JavaObjectWrapper : Java.Lang.Object
    {
        public JavaObjectWrapper(object value)
        {
            Instance = value;
        }

        public object Instance { get; }

        public override string ToString() => Instance?.ToString();
    }
}
