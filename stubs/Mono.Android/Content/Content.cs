// Stand-in for Mono.Android written for this project: android.content. A context gives the app's
// data folder (set by the host example on ActivityThread), intents start activities and services
// through ActivityThread, and broadcasts reach the receivers registered with RegisterReceiver.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.App;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;

namespace Android.Content
{
    [Flags]
    public enum ActivityFlags
    {
        NoHistory = 0x40000000,
        SingleTop = 0x20000000,
        NewTask = 0x10000000,
        MultipleTask = 0x08000000,
        ClearTop = 0x04000000,
        ForwardResult = 0x02000000,
        PreviousIsTop = 0x01000000,
        ExcludeFromRecents = 0x00800000,
        BroughtToFront = 0x00400000,
        ResetTaskIfNeeded = 0x00200000,
        LaunchedFromHistory = 0x00100000,
        ClearWhenTaskReset = 0x00080000,
        NoAnimation = 0x00010000,
        ReorderToFront = 0x00020000,
        NoUserAction = 0x00040000,
        ClearTask = 0x00008000,
        TaskOnHome = 0x00004000,
        GrantReadUriPermission = 0x00000001,
        GrantWriteUriPermission = 0x00000002,
    }

    [Flags]
    public enum Bind
    {
        AutoCreate = 1,
    }

    public enum FileCreationMode
    {
        Private = 0,
        WorldReadable = 1,
        WorldWriteable = 2,
        Append = 0x8000,
        MultiProcess = 4,
    }

    public enum TrimMemory
    {
        Complete = 80,
        Moderate = 60,
        Background = 40,
        UiHidden = 20,
        RunningCritical = 15,
        RunningLow = 10,
        RunningModerate = 5,
    }

    public enum ReceiverFlags
    {
        None = 0,
        Exported = 2,
        NotExported = 4,
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class BroadcastReceiverAttribute : Attribute
    {
        public string Name { get; set; }

        public string Label { get; set; }

        public bool Enabled { get; set; }

        public bool Exported { get; set; }

        public string Permission { get; set; }

        public string Process { get; set; }

        public bool DirectBootAware { get; set; }
    }

    public class ComponentName : Java.Lang.Object
    {
        public ComponentName(string pkg, string cls)
        {
            PackageName = pkg;
            ClassName = cls;
        }

        public ComponentName(Context pkg, Type cls) : this(pkg?.PackageName, cls.FullName)
        {
            Type = cls;
        }

        public ComponentName(Context pkg, Java.Lang.Class cls) : this(pkg, cls.Type)
        {
        }

        public ComponentName(Context pkg, string cls) : this(pkg?.PackageName, cls)
        {
        }

        public string PackageName { get; }

        public string ClassName { get; }

        /// <summary>
        /// Gives the full class name in this stub. Android shortens a name that starts with the
        /// package name to a leading dot and the rest, so package a.b with class a.b.Main gives
        /// .Main.
        /// </summary>
        public string ShortClassName => ClassName;

        internal Type Type { get; }

        public string FlattenToString() => PackageName + "/" + ClassName;
    }

    /// <summary>An intent: action, data, component, flags and extras.</summary>
    public class Intent : Java.Lang.Object, IParcelable
    {
        public const string ActionMain = "android.intent.action.MAIN";
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionSend = "android.intent.action.SEND";
        public const string ActionDial = "android.intent.action.DIAL";
        public const string ActionCall = "android.intent.action.CALL";
        public const string ActionBootCompleted = "android.intent.action.BOOT_COMPLETED";
        public const string ActionBatteryChanged = "android.intent.action.BATTERY_CHANGED";
        public const string ActionGetContent = "android.intent.action.GET_CONTENT";
        public const string ActionPick = "android.intent.action.PICK";
        public const string ActionSendto = "android.intent.action.SENDTO";
        public const string ActionScreenOn = "android.intent.action.SCREEN_ON";
        public const string ActionScreenOff = "android.intent.action.SCREEN_OFF";
        public const string ActionInstallPackage = "android.intent.action.INSTALL_PACKAGE";
        public const string CategoryLauncher = "android.intent.category.LAUNCHER";
        public const string CategoryDefault = "android.intent.category.DEFAULT";
        public const string CategoryHome = "android.intent.category.HOME";
        public const string CategoryOpenable = "android.intent.category.OPENABLE";
        public const string ExtraText = "android.intent.extra.TEXT";
        public const string ExtraSubject = "android.intent.extra.SUBJECT";
        public const string ExtraEmail = "android.intent.extra.EMAIL";
        public const string ExtraStream = "android.intent.extra.STREAM";
        public const string ExtraPhoneNumber = "android.intent.extra.PHONE_NUMBER";
        public const string ExtraMimeTypes = "android.intent.extra.MIME_TYPES";
        public const string ExtraAllowMultiple = "android.intent.extra.ALLOW_MULTIPLE";

        readonly Bundle _extras = new Bundle();
        readonly List<string> _categories = new List<string>();

        public Intent()
        {
        }

        public Intent(string action)
        {
            Action = action;
        }

        public Intent(string action, Android.Net.Uri uri)
        {
            Action = action;
            Data = uri;
        }

        public Intent(Context packageContext, Type type)
        {
            Component = new ComponentName(packageContext, type);
        }

        public Intent(Context packageContext, Java.Lang.Class cls) : this(packageContext, cls.Type)
        {
        }

        public Intent(Intent o)
        {
            if (o != null)
            {
                Action = o.Action;
                Data = o.Data;
                Type = o.Type;
                Component = o.Component;
                Flags = o.Flags;
                Package = o.Package;
                _extras.PutAll(o._extras);
                _categories.AddRange(o._categories);
            }
        }

        public string Action { get; set; }

        public Android.Net.Uri Data { get; set; }

        public string DataString => Data?.ToString();

        public string Type { get; set; }

        public string Package { get; set; }

        public ComponentName Component { get; set; }

        public ActivityFlags Flags { get; set; }

        public Bundle Extras => _extras.Size() == 0 ? null : new Bundle(_extras);

        /// <summary>
        /// Categories are kept in a list, so adding one twice keeps two entries, unlike Android's
        /// set. With none added this gives an empty collection, where Android gives null.
        /// </summary>
        public ICollection<string> Categories => _categories;

        public ClipData ClipData { get; set; }

        public Intent SetAction(string action)
        {
            Action = action;
            return this;
        }

        public Intent SetData(Android.Net.Uri data)
        {
            Data = data;
            return this;
        }

        public Intent SetType(string type)
        {
            Type = type;
            return this;
        }

        public Intent SetDataAndType(Android.Net.Uri data, string type)
        {
            Data = data;
            Type = type;
            return this;
        }

        public Intent SetPackage(string packageName)
        {
            Package = packageName;
            return this;
        }

        public Intent SetComponent(ComponentName component)
        {
            Component = component;
            return this;
        }

        public Intent SetClass(Context packageContext, Type type)
        {
            Component = new ComponentName(packageContext, type);
            return this;
        }

        public Intent SetClassName(string packageName, string className)
        {
            Component = new ComponentName(packageName, className);
            return this;
        }

        public Intent SetClassName(Context packageContext, string className)
        {
            Component = new ComponentName(packageContext, className);
            return this;
        }

        public Intent SetFlags(ActivityFlags flags)
        {
            Flags = flags;
            return this;
        }

        public Intent AddFlags(ActivityFlags flags)
        {
            Flags |= flags;
            return this;
        }

        public Intent AddCategory(string category)
        {
            _categories.Add(category);
            return this;
        }

        public bool HasCategory(string category) => _categories.Contains(category);

        public bool HasExtra(string name) => _extras.ContainsKey(name);

        public Intent PutExtra(string name, string value)
        {
            _extras.PutString(name, value);
            return this;
        }

        public Intent PutExtra(string name, int value)
        {
            _extras.PutInt(name, value);
            return this;
        }

        public Intent PutExtra(string name, long value)
        {
            _extras.PutLong(name, value);
            return this;
        }

        public Intent PutExtra(string name, bool value)
        {
            _extras.PutBoolean(name, value);
            return this;
        }

        public Intent PutExtra(string name, double value)
        {
            _extras.PutDouble(name, value);
            return this;
        }

        public Intent PutExtra(string name, float value)
        {
            _extras.PutFloat(name, value);
            return this;
        }

        public Intent PutExtra(string name, string[] value)
        {
            _extras.PutStringArray(name, value);
            return this;
        }

        public Intent PutExtra(string name, int[] value)
        {
            _extras.PutIntArray(name, value);
            return this;
        }

        public Intent PutExtra(string name, byte[] value)
        {
            _extras.PutByteArray(name, value);
            return this;
        }

        public Intent PutExtra(string name, Bundle value)
        {
            _extras.PutBundle(name, value);
            return this;
        }

        public Intent PutExtra(string name, IParcelable value)
        {
            _extras.PutParcelable(name, value);
            return this;
        }

        public Intent PutExtra(string name, Java.IO.ISerializable value)
        {
            _extras.PutSerializable(name, value);
            return this;
        }

        public Intent PutExtras(Bundle extras)
        {
            _extras.PutAll(extras);
            return this;
        }

        public Intent PutExtras(Intent src)
        {
            _extras.PutAll(src._extras);
            return this;
        }

        public Intent PutStringArrayListExtra(string name, IList<string> value)
        {
            _extras.PutStringArrayList(name, value);
            return this;
        }

        public void RemoveExtra(string name) => _extras.Remove(name);

        public string GetStringExtra(string name) => _extras.GetString(name);

        public int GetIntExtra(string name, int defaultValue) => _extras.GetInt(name, defaultValue);

        public long GetLongExtra(string name, long defaultValue) => _extras.GetLong(name, defaultValue);

        public bool GetBooleanExtra(string name, bool defaultValue) => _extras.GetBoolean(name, defaultValue);

        public double GetDoubleExtra(string name, double defaultValue) => _extras.GetDouble(name, defaultValue);

        public float GetFloatExtra(string name, float defaultValue) => _extras.GetFloat(name, defaultValue);

        public string[] GetStringArrayExtra(string name) => _extras.GetStringArray(name);

        public int[] GetIntArrayExtra(string name) => _extras.GetIntArray(name);

        public byte[] GetByteArrayExtra(string name) => _extras.GetByteArray(name);

        public Bundle GetBundleExtra(string name) => _extras.GetBundle(name);

        public IList<string> GetStringArrayListExtra(string name) => _extras.GetStringArrayList(name);

        public Java.Lang.Object GetParcelableExtra(string name) => _extras.GetParcelable(name);

        public Java.IO.ISerializable GetSerializableExtra(string name) => _extras.GetSerializable(name);

        /// <summary>
        /// Returns the target itself in this stub. Android wraps it in a new chooser intent that
        /// carries the target and the title as extras.
        /// </summary>
        public static Intent CreateChooser(Intent target, string title) => target;

        public static Intent CreateChooser(Intent target, Java.Lang.ICharSequence title) => target;

        /// <summary>
        /// Any intent with an action resolves here, to a component named after the action. Android
        /// gives null when no installed activity handles the intent.
        /// </summary>
        public ComponentName ResolveActivity(PackageManager pm) => Component ?? (Action != null ? new ComponentName(pm?.PackageName, Action) : null);

        public int DescribeContents() => 0;

        public void WriteToParcel(Parcel dest, ParcelableWriteFlags flags) => dest.WriteParcelable(this, flags);

        public override string ToString() => "Intent { act=" + Action + " cmp=" + Component?.FlattenToString() + " }";
    }

    public class ClipData : Java.Lang.Object
    {
        readonly List<Android.Net.Uri> _items = new List<Android.Net.Uri>();

        public int ItemCount => _items.Count;

        public static ClipData NewRawUri(string label, Android.Net.Uri uri)
        {
            var data = new ClipData();
            data._items.Add(uri);
            return data;
        }

        public Item GetItemAt(int index) => new Item(_items[index]);

        public class Item : Java.Lang.Object
        {
            public Item(Android.Net.Uri uri)
            {
                Uri = uri;
            }

            public Android.Net.Uri Uri { get; }
        }
    }

    /// <summary>Matches intents by action and category.</summary>
    public class IntentFilter : Java.Lang.Object
    {
        readonly List<string> _actions = new List<string>();
        readonly List<string> _categories = new List<string>();

        public IntentFilter()
        {
        }

        public IntentFilter(string action)
        {
            _actions.Add(action);
        }

        public int Priority { get; set; }

        public void AddAction(string action) => _actions.Add(action);

        public void AddCategory(string category) => _categories.Add(category);

        /// <summary>
        /// The scheme is dropped in this stub and Matches never looks at data. On Android a filter
        /// with schemes matches only intents whose data uses one of them.
        /// </summary>
        public void AddDataScheme(string scheme)
        {
        }

        public bool HasAction(string action) => _actions.Contains(action);

        public int CountActions() => _actions.Count;

        public string GetAction(int index) => _actions[index];

        /// <summary>As Android matches: the intent's action is one of the filter's, and each of the intent's categories is one of the filter's (the filter may name more).</summary>
        internal bool Matches(Intent intent)
        {
            // Only the action and categories are compared here. An intent with no action never
            // matches, though Android lets it pass a filter that lists actions. The intent's data
            // and type are not checked as Android checks them.
            return intent.Action != null && _actions.Contains(intent.Action) && intent.Categories.All(c => _categories.Contains(c));
        }
    }

    /// <summary>Receives broadcasts sent by SendBroadcast when registered (or declared in the manifest).</summary>
    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        protected BroadcastReceiver()
        {
        }

        protected BroadcastReceiver(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public abstract void OnReceive(Context context, Intent intent);

        public int ResultCode { get; set; }

        public string ResultData { get; set; }

        public bool IsOrderedBroadcast { get; internal set; }

        /// <summary>
        /// Does nothing in this stub. On Android it keeps an ordered broadcast from reaching later
        /// receivers.
        /// </summary>
        public void AbortBroadcast()
        {
        }

        public PendingResult GoAsync() => new PendingResult();

        public sealed class PendingResult : Java.Lang.Object
        {
            public void Finish()
            {
            }
        }
    }

    public interface IServiceConnection : IJavaObject
    {
        void OnServiceConnected(ComponentName name, IBinder service);

        void OnServiceDisconnected(ComponentName name);
    }

    public interface IComponentCallbacks : IJavaObject
    {
        void OnConfigurationChanged(Configuration newConfig);

        void OnLowMemory();
    }

    public interface ISharedPreferences : IJavaObject
    {
        IDictionary<string, object> All { get; }

        bool Contains(string key);

        ISharedPreferencesEditor Edit();

        bool GetBoolean(string key, bool defValue);

        float GetFloat(string key, float defValue);

        int GetInt(string key, int defValue);

        long GetLong(string key, long defValue);

        string GetString(string key, string defValue);

        ICollection<string> GetStringSet(string key, ICollection<string> defValues);
    }

    public interface ISharedPreferencesEditor : IJavaObject
    {
        void Apply();

        ISharedPreferencesEditor Clear();

        bool Commit();

        ISharedPreferencesEditor PutBoolean(string key, bool value);

        ISharedPreferencesEditor PutFloat(string key, float value);

        ISharedPreferencesEditor PutInt(string key, int value);

        ISharedPreferencesEditor PutLong(string key, long value);

        ISharedPreferencesEditor PutString(string key, string value);

        ISharedPreferencesEditor PutStringSet(string key, ICollection<string> values);

        ISharedPreferencesEditor Remove(string key);
    }

    /// <summary>A context: the app's folders, services, resources, receivers and activity starts.</summary>
    public abstract class Context : Java.Lang.Object
    {
        public const string ActivityService = "activity";
        public const string AlarmService = "alarm";
        public const string AudioService = "audio";
        public const string BluetoothService = "bluetooth";
        public const string ClipboardService = "clipboard";
        public const string ConnectivityService = "connectivity";
        public const string InputMethodService = "input_method";
        public const string KeyguardService = "keyguard";
        public const string LayoutInflaterService = "layout_inflater";
        public const string LocationService = "location";
        public const string NotificationService = "notification";
        public const string PowerService = "power";
        public const string TelephonyService = "phone";
        public const string VibratorService = "vibrator";
        public const string WifiService = "wifi";
        public const string WindowService = "window";
        public const string TelecomService = "telecom";
        public const string DownloadService = "download";
        public const string StorageService = "storage";

        protected Context()
        {
        }

        protected Context(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public virtual Context ApplicationContext => Application.Context;

        public virtual string PackageName => ActivityThread.Current.PackageName;

        public virtual PackageManager PackageManager => ActivityThread.Current.PackageManager;

        public virtual Resources Resources => ActivityThread.Current.Resources;

        public virtual ContentResolver ContentResolver => ActivityThread.Current.ContentResolver;

        public virtual ApplicationInfo ApplicationInfo => ActivityThread.Current.PackageManager.GetApplicationInfo(PackageName, 0);

        public virtual Resources.Theme Theme => new Resources.Theme();

        public virtual Java.IO.File FilesDir => Folder("files");

        public virtual Java.IO.File CacheDir => Folder("cache");

        public virtual Java.IO.File DataDir => new Java.IO.File(ActivityThread.Current.DataDirectory);

        public virtual Java.IO.File ExternalCacheDir => Folder("external/cache");

        public virtual Java.IO.File NoBackupFilesDir => Folder("no_backup");

        public virtual Java.IO.File ObbDir => Folder("obb");

        protected static Java.IO.File Folder(string name)
        {
            var path = Path.Combine(ActivityThread.Current.DataDirectory, name);
            Directory.CreateDirectory(path);
            return new Java.IO.File(path);
        }

        public virtual Java.IO.File GetExternalFilesDir(string type) => Folder(Path.Combine("external/files", type ?? string.Empty));

        public virtual Java.IO.File[] GetExternalFilesDirs(string type) => new[] { GetExternalFilesDir(type) };

        public virtual Java.IO.File GetDir(string name, FileCreationMode mode) => Folder("app_" + name);

        public virtual Java.IO.File GetDatabasePath(string name) => new Java.IO.File(Path.Combine(Folder("databases").AbsolutePath, name));

        public virtual Java.IO.File GetFileStreamPath(string name) => new Java.IO.File(Path.Combine(FilesDir.AbsolutePath, name));

        public virtual Stream OpenFileOutput(string name, FileCreationMode mode)
        {
            return new FileStream(Path.Combine(FilesDir.AbsolutePath, name), mode == FileCreationMode.Append ? FileMode.Append : FileMode.Create);
        }

        public virtual Stream OpenFileInput(string name) => File.OpenRead(Path.Combine(FilesDir.AbsolutePath, name));

        public virtual bool DeleteFile(string name)
        {
            var path = Path.Combine(FilesDir.AbsolutePath, name);
            var exists = File.Exists(path);
            File.Delete(path);
            return exists;
        }

        public virtual ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode) => SharedPreferences.Open(name);

        public virtual Java.Lang.Object GetSystemService(string name) => ActivityThread.Current.GetSystemService(this, name);

        public virtual string GetString(int resId) => Resources.GetString(resId);

        public virtual string GetString(int resId, params Java.Lang.Object[] formatArgs) => Resources.GetString(resId, formatArgs);

        public Java.Lang.ICharSequence GetText(int resId) => new Java.Lang.String(GetString(resId));

        public virtual void StartActivity(Intent intent) => ActivityThread.Current.StartActivity(this, intent, -1, null);

        public virtual void StartActivity(Intent intent, Bundle options) => ActivityThread.Current.StartActivity(this, intent, -1, options);

        public void StartActivity(Type type) => StartActivity(new Intent(this, type));

        public virtual ComponentName StartService(Intent service) => ActivityThread.Current.StartService(this, service);

        /// <summary>
        /// Same as StartService in this stub. Android also requires the started service to call
        /// StartForeground within a few seconds, or the app fails with an error.
        /// </summary>
        public virtual ComponentName StartForegroundService(Intent service) => ActivityThread.Current.StartService(this, service);

        public virtual bool StopService(Intent service) => ActivityThread.Current.StopService(service);

        public virtual bool BindService(Intent service, IServiceConnection conn, Bind flags) => ActivityThread.Current.BindService(this, service, conn);

        /// <summary>
        /// Does nothing in this stub. Android releases the binding, so a service with no other
        /// clients is destroyed.
        /// </summary>
        public virtual void UnbindService(IServiceConnection conn)
        {
        }

        public virtual Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter) => ActivityThread.Current.RegisterReceiver(receiver, filter);

        /// <summary>
        /// The flags are ignored in this stub. Android uses them to decide whether broadcasts from
        /// other apps may reach the receiver.
        /// </summary>
        public virtual Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter, ReceiverFlags flags) => ActivityThread.Current.RegisterReceiver(receiver, filter);

        public virtual void UnregisterReceiver(BroadcastReceiver receiver) => ActivityThread.Current.UnregisterReceiver(receiver);

        public virtual void SendBroadcast(Intent intent) => ActivityThread.Current.SendBroadcast(this, intent);

        /// <summary>
        /// The permission is ignored in this stub, so every matching receiver gets the intent.
        /// Android delivers it only to receivers that hold that permission.
        /// </summary>
        public virtual void SendBroadcast(Intent intent, string receiverPermission) => ActivityThread.Current.SendBroadcast(this, intent);

        public virtual Permission CheckSelfPermission(string permission) => ActivityThread.Current.CheckPermission(permission);

        public virtual Permission CheckCallingOrSelfPermission(string permission) => ActivityThread.Current.CheckPermission(permission);

        /// <summary>
        /// Returns this same context. Android returns a new context whose resources use the
        /// override configuration.
        /// </summary>
        public virtual Context CreateConfigurationContext(Configuration overrideConfiguration) => this;

        public Android.Content.Res.TypedArray ObtainStyledAttributes(int[] attrs) => new Android.Content.Res.TypedArray(null, attrs);

        public Android.Content.Res.TypedArray ObtainStyledAttributes(Android.Util.IAttributeSet set, int[] attrs) => new Android.Content.Res.TypedArray(set, attrs);

        /// <summary>
        /// defStyleAttr and defStyleRes are ignored in this stub. Android falls back to the styles
        /// they name for attributes that the set does not give.
        /// </summary>
        public Android.Content.Res.TypedArray ObtainStyledAttributes(Android.Util.IAttributeSet set, int[] attrs, int defStyleAttr, int defStyleRes) => new Android.Content.Res.TypedArray(set, attrs);

        public virtual Android.Content.Res.AssetManager Assets => ActivityThread.Current.Assets;

        public virtual Java.Lang.ClassLoader ClassLoader => Java.Lang.ClassLoader.SystemClassLoader;

        public virtual Android.Views.LayoutInflater LayoutInflater => Android.Views.LayoutInflater.From(this);
    }

    public class ContextWrapper : Context
    {
        Context _base;

        public ContextWrapper()
        {
        }

        public ContextWrapper(Context @base)
        {
            _base = @base;
        }

        protected ContextWrapper(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public Context BaseContext => _base;

        protected virtual void AttachBaseContext(Context @base) => _base = @base;

        internal void AttachBase(Context @base) => AttachBaseContext(@base);
    }

    public abstract class ContentResolver : Java.Lang.Object
    {
        public abstract Stream OpenInputStream(Android.Net.Uri uri);

        public abstract Stream OpenOutputStream(Android.Net.Uri uri);

        public abstract string GetType(Android.Net.Uri uri);

        public abstract Android.Database.ICursor Query(Android.Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder);

        public abstract int Delete(Android.Net.Uri url, string where, string[] selectionArgs);
    }

    public static class ContentResolverExtensions
    {
        /// <summary>
        /// The mode is dropped in this stub. Android passes it to the provider, where for example
        /// "wa" asks to append rather than truncate.
        /// </summary>
        public static Stream OpenOutputStream(this ContentResolver resolver, Android.Net.Uri uri, string mode) => resolver.OpenOutputStream(uri);
    }

    /// <summary>Shared preferences kept in an XML-free key file of the app's data folder.</summary>
    internal sealed class SharedPreferences : Java.Lang.Object, ISharedPreferences
    {
        static readonly Dictionary<string, SharedPreferences> _open = new Dictionary<string, SharedPreferences>();
        readonly string _path;
        readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        SharedPreferences(string path)
        {
            _path = path;
            if (File.Exists(path))
            {
                foreach (var line in File.ReadAllLines(path))
                {
                    var parts = line.Split('\t');
                    if (parts.Length == 3)
                    {
                        _values[Uri.UnescapeDataString(parts[0])] = Parse(parts[1], Uri.UnescapeDataString(parts[2]));
                    }
                }
            }
        }

        internal static SharedPreferences Open(string name)
        {
            lock (_open)
            {
                var folder = Path.Combine(ActivityThread.Current.DataDirectory, "shared_prefs");
                Directory.CreateDirectory(folder);
                var path = Path.Combine(folder, name + ".prefs");
                SharedPreferences prefs;
                if (!_open.TryGetValue(path, out prefs))
                {
                    prefs = new SharedPreferences(path);
                    _open[path] = prefs;
                }
                return prefs;
            }
        }

        static object Parse(string kind, string text)
        {
            switch (kind)
            {
                case "b": return bool.Parse(text);
                case "i": return int.Parse(text, System.Globalization.CultureInfo.InvariantCulture);
                case "l": return long.Parse(text, System.Globalization.CultureInfo.InvariantCulture);
                case "f": return float.Parse(text, System.Globalization.CultureInfo.InvariantCulture);
                case "ss": return text.Split('\n').Where(s => s.Length > 0).Select(Uri.UnescapeDataString).ToList();
                default: return text;
            }
        }

        static string Kind(object value)
        {
            switch (value)
            {
                case bool _: return "b";
                case int _: return "i";
                case long _: return "l";
                case float _: return "f";
                case ICollection<string> _: return "ss";
                default: return "s";
            }
        }

        static string Text(object value)
        {
            if (value is ICollection<string> set)
            {
                return string.Join("\n", set.Select(Uri.EscapeDataString));
            }
            return Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
        }

        internal void Save(Dictionary<string, object> changes, bool clear)
        {
            lock (_values)
            {
                if (clear)
                {
                    _values.Clear();
                }
                foreach (var change in changes)
                {
                    if (change.Value == null)
                    {
                        _values.Remove(change.Key);
                    }
                    else
                    {
                        _values[change.Key] = change.Value;
                    }
                }
                File.WriteAllLines(_path, _values.Select(v => Uri.EscapeDataString(v.Key) + "\t" + Kind(v.Value) + "\t" + Uri.EscapeDataString(Text(v.Value))));
            }
        }

        T Read<T>(string key, T defValue)
        {
            lock (_values)
            {
                object value;
                // A stored value of another type gives the default here. On Android, for example,
                // GetInt on a key that holds a string throws ClassCastException.
                return _values.TryGetValue(key, out value) && value is T typed ? typed : defValue;
            }
        }

        public IDictionary<string, object> All
        {
            get
            {
                lock (_values)
                {
                    return new Dictionary<string, object>(_values);
                }
            }
        }

        public bool Contains(string key)
        {
            lock (_values)
            {
                return _values.ContainsKey(key);
            }
        }

        public ISharedPreferencesEditor Edit() => new Editor(this);

        public bool GetBoolean(string key, bool defValue) => Read(key, defValue);

        public float GetFloat(string key, float defValue) => Read(key, defValue);

        public int GetInt(string key, int defValue) => Read(key, defValue);

        public long GetLong(string key, long defValue) => Read(key, defValue);

        public string GetString(string key, string defValue) => Read(key, defValue);

        public ICollection<string> GetStringSet(string key, ICollection<string> defValues) => Read(key, defValues);

        sealed class Editor : Java.Lang.Object, ISharedPreferencesEditor
        {
            readonly SharedPreferences _owner;
            readonly Dictionary<string, object> _changes = new Dictionary<string, object>();
            bool _clear;

            public Editor(SharedPreferences owner)
            {
                _owner = owner;
            }

            /// <summary>
            /// Writes the file before returning in this stub. Android updates memory at once and
            /// writes to disk in the background.
            /// </summary>
            public void Apply() => _owner.Save(_changes, _clear);

            public ISharedPreferencesEditor Clear()
            {
                _clear = true;
                return this;
            }

            public bool Commit()
            {
                _owner.Save(_changes, _clear);
                // Always true in this stub: a failed write throws from Save instead. Android's
                // commit returns false when the write fails.
                return true;
            }

            ISharedPreferencesEditor Put(string key, object value)
            {
                _changes[key] = value;
                return this;
            }

            public ISharedPreferencesEditor PutBoolean(string key, bool value) => Put(key, value);

            public ISharedPreferencesEditor PutFloat(string key, float value) => Put(key, value);

            public ISharedPreferencesEditor PutInt(string key, int value) => Put(key, value);

            public ISharedPreferencesEditor PutLong(string key, long value) => Put(key, value);

            public ISharedPreferencesEditor PutString(string key, string value) => Put(key, value);

            public ISharedPreferencesEditor PutStringSet(string key, ICollection<string> values) => Put(key, values == null ? null : new List<string>(values));

            public ISharedPreferencesEditor Remove(string key) => Put(key, null);
        }
    }

    public interface IDialogInterface : IJavaObject
    {
        void Cancel();

        void Dismiss();
    }

    public interface IDialogInterfaceOnClickListener : IJavaObject
    {
        void OnClick(IDialogInterface dialog, int which);
    }

    public interface IDialogInterfaceOnDismissListener : IJavaObject
    {
        void OnDismiss(IDialogInterface dialog);
    }

    public interface IDialogInterfaceOnCancelListener : IJavaObject
    {
        void OnCancel(IDialogInterface dialog);
    }

    public interface IDialogInterfaceOnShowListener : IJavaObject
    {
        void OnShow(IDialogInterface dialog);
    }

    public interface IDialogInterfaceOnKeyListener : IJavaObject
    {
        bool OnKey(IDialogInterface dialog, Android.Views.Keycode keyCode, Android.Views.KeyEvent e);
    }

    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which)
        {
            Which = which;
        }

        public int Which { get; }
    }

    public enum DialogButtonType
    {
        Positive = -1,
        Negative = -2,
        Neutral = -3,
    }

    public static class DialogInterface
    {
        public const int ButtonPositive = -1;
        public const int ButtonNegative = -2;
        public const int ButtonNeutral = -3;
    }

    public class ActivityNotFoundException : Java.Lang.RuntimeException
    {
    }
}
