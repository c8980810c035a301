// Stand-in for Mono.Android written for this project: resources (ids and names come from the
// app's Resource classes, values from what the host example loads), the package manager, and
// android.os binders.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.Runtime;
using Android.Util;

namespace Android.Content.Res
{
    /// <summary>
    /// Imitates Android resources, the package manager and android.os services so app code can run
    /// without a device. Resource ids and names are found by reflection over nested classes of any
    /// type named Resource, and values are only what SetValue stored. Most system answers are fixed
    /// values or empty bodies.
    /// </summary>
    public enum Orientation
    {
        Undefined = 0,
        Portrait = 1,
        Landscape = 2,
        Square = 3,
    }

    [Flags]
    public enum UiMode
    {
        TypeNormal = 1,
        NightNo = 16,
        NightYes = 32,
        NightMask = 48,
    }

    public class Configuration : Java.Lang.Object
    {
        public Configuration()
        {
        }

        /// <summary>
        /// Copies only Orientation, Locale and FontScale, so UiMode, screen size and density fall
        /// back to their defaults; Android's copy constructor copies every field.
        /// </summary>
        public Configuration(Configuration o)
        {
            Orientation = o.Orientation;
            Locale = o.Locale;
            FontScale = o.FontScale;
        }

        public Orientation Orientation { get; set; } = Orientation.Portrait;

        public Java.Util.Locale Locale { get; set; } = Java.Util.Locale.Default;

        public float FontScale { get; set; } = 1f;

        public UiMode UiMode { get; set; } = UiMode.TypeNormal | UiMode.NightNo;

        public int ScreenWidthDp { get; set; } = 360;

        public int ScreenHeightDp { get; set; } = 640;

        public int DensityDpi { get; set; } = 320;

        public void SetLocale(Java.Util.Locale locale) => Locale = locale;

        /// <summary>
        /// Empty here, so nothing is reset, unlike Android, which restores each field to its
        /// default.
        /// </summary>
        public void SetToDefaults()
        {
        }
    }

    /// <summary>
    /// The app's resources. Ids and names come from the app's Resource classes (Resource.Designer.cs);
    /// strings, integers, colours and booleans come from values the host example loads (else the name).
    /// </summary>
    public class Resources : Java.Lang.Object
    {
        readonly Dictionary<int, object> _values = new Dictionary<int, object>();
        Dictionary<int, string> _names;
        Dictionary<string, int> _ids;

        public DisplayMetrics DisplayMetrics { get; } = new DisplayMetrics();

        public Configuration Configuration { get; private set; } = new Configuration();

        public static Resources System => ActivityThread.Current.Resources;

        /// <summary>
        /// Only the configuration is replaced and metrics is ignored; Android also applies the
        /// display metrics.
        /// </summary>
        public void UpdateConfiguration(Configuration config, DisplayMetrics metrics)
        {
            Configuration = config;
        }

        /// <summary>Sets the value of a resource (the host example loads the app's values).</summary>
        public void SetValue(int id, object value) => _values[id] = value;

        /// <summary>Sets the value of a resource by its type and name ("string", "app_name").</summary>
        public void SetValue(string type, string name, object value)
        {
            var id = GetIdentifier(name, type, null);
            if (id != 0)
            {
                _values[id] = value;
            }
        }

        void Index()
        {
            if (_names != null)
            {
                return;
            }
            var names = new Dictionary<int, string>();
            var ids = new Dictionary<string, int>();
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic))
            {
                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    types = e.Types.Where(t => t != null).ToArray();
                }
                foreach (var resource in types.Where(t => t.Name == "Resource" && t.IsClass))
                {
                    foreach (var kind in resource.GetNestedTypes())
                    {
                        var typeName = kind.Name.ToLowerInvariant();
                        foreach (var field in kind.GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.FieldType == typeof(int)))
                        {
                            var value = (int)field.GetValue(null);
                            var key = typeName + "/" + field.Name;
                            if (value != 0 && !names.ContainsKey(value))
                            {
                                names[value] = key;
                            }
                            if (!ids.ContainsKey(key))
                            {
                                ids[key] = value;
                            }
                        }
                    }
                }
            }
            _ids = ids;
            _names = names;
        }

        /// <summary>Looks resource classes up again (after the app's assembly is loaded).</summary>
        public void Reindex() => _names = null;

        public int GetIdentifier(string name, string defType, string defPackage)
        {
            Index();
            if (name == null)
            {
                return 0;
            }
            var slash = name.IndexOf('/');
            // defPackage is ignored and any "package:" prefix is dropped, so "pkg:string/title"
            // and "string/title" give the same id; an unknown name gives 0, as in Android.
            var type = slash > 0 ? name.Substring(name.IndexOf(':') + 1, slash - name.IndexOf(':') - 1) : defType;
            var entry = slash > 0 ? name.Substring(slash + 1) : name;
            int id;
            return _ids.TryGetValue((type ?? string.Empty).ToLowerInvariant() + "/" + entry, out id) ? id : 0;
        }

        public string GetResourceName(int resid) => ActivityThread.Current.PackageName + ":" + GetName(resid);

        public string GetResourceEntryName(int resid)
        {
            var name = GetName(resid);
            return name.Substring(name.IndexOf('/') + 1);
        }

        public string GetResourceTypeName(int resid)
        {
            var name = GetName(resid);
            return name.Substring(0, name.IndexOf('/'));
        }

        string GetName(int resid)
        {
            Index();
            string name;
            if (!_names.TryGetValue(resid, out name))
            {
                throw new NotFoundException("Resource ID #0x" + resid.ToString("x"));
            }
            return name;
        }

        T Value<T>(int id, Func<string, T> fromName)
        {
            object value;
            if (_values.TryGetValue(id, out value))
            {
                return (T)Convert.ChangeType(value, typeof(T), global::System.Globalization.CultureInfo.InvariantCulture);
            }
            // With no stored value this falls back to the entry name for strings, 0, false or
            // opaque black, where Android returns the compiled value.
            return fromName(GetResourceEntryName(id));
        }

        public string GetString(int id) => Value(id, name => name);

        public string GetString(int id, params Java.Lang.Object[] formatArgs) => string.Format(ToNetFormat(GetString(id)), formatArgs.Cast<object>().ToArray());

        static string ToNetFormat(string javaFormat)
        {
            var index = 0;
            // Only %s, %d and %f are converted, with an optional position: "%2$s" becomes "{1}",
            // and unnumbered ones count up from {0}; other Java specifiers such as "%.2f" stay as
            // literal text.
            return global::System.Text.RegularExpressions.Regex.Replace(javaFormat, "%(\\d+\\$)?[sdf]", m => "{" + (m.Groups[1].Success ? int.Parse(m.Groups[1].Value.TrimEnd('$')) - 1 : index++) + "}");
        }

        public Java.Lang.ICharSequence GetText(int id) => new Java.Lang.String(GetString(id));

        public string[] GetStringArray(int id)
        {
            object value;
            // With no stored array this returns an empty array, where Android throws
            // NotFoundException.
            return _values.TryGetValue(id, out value) ? (string[])value : new string[0];
        }

        public int GetInteger(int id) => Value(id, name => 0);

        public bool GetBoolean(int id) => Value(id, name => false);

        public float GetDimension(int id) => Value(id, name => 0f);

        /// <summary>
        /// The stored value is truncated and never scaled by density, whereas Android converts dp
        /// and sp and rounds pixel sizes.
        /// </summary>
        public int GetDimensionPixelSize(int id) => (int)GetDimension(id);

        public int GetDimensionPixelOffset(int id) => (int)GetDimension(id);

        public Android.Graphics.Color GetColor(int id) => new Android.Graphics.Color(Value(id, name => unchecked((int)0xFF000000)));

        public Android.Graphics.Color GetColor(int id, Theme theme) => GetColor(id);

        public ColorStateList GetColorStateList(int id) => new ColorStateList(GetColor(id).ToArgb());

        public Android.Graphics.Drawables.Drawable GetDrawable(int id) => new Android.Graphics.Drawables.Drawable { ResourceId = id };

        public Android.Graphics.Drawables.Drawable GetDrawable(int id, Theme theme) => GetDrawable(id);

        public Stream OpenRawResource(int id)
        {
            object value;
            if (_values.TryGetValue(id, out value) && value is byte[] bytes)
            {
                return new MemoryStream(bytes);
            }
            var path = Path.Combine(ActivityThread.Current.DataDirectory, "res", "raw", GetResourceEntryName(id));
            if (File.Exists(path))
            {
                return File.OpenRead(path);
            }
            throw new NotFoundException("Raw resource " + GetResourceEntryName(id));
        }

        public class Theme : Java.Lang.Object
        {
            public void ApplyStyle(int resId, bool force)
            {
            }

            /// <summary>
            /// Always false, so no theme attribute ever resolves.
            /// </summary>
            public bool ResolveAttribute(int resid, TypedValue outValue, bool resolveRefs) => false;
        }

        public class NotFoundException : Java.Lang.RuntimeException
        {
            public NotFoundException()
            {
            }

            public NotFoundException(string name) : base(name)
            {
            }
        }
    }

    public class ColorStateList : Java.Lang.Object
    {
        public ColorStateList(int color)
        {
            DefaultColor = color;
        }

        public ColorStateList(int[][] states, int[] colors)
        {
            DefaultColor = colors.Length > 0 ? colors[colors.Length - 1] : 0;
        }

        public int DefaultColor { get; }

        public static ColorStateList ValueOf(Android.Graphics.Color color) => new ColorStateList(color.ToArgb());

        public static ColorStateList ValueOf(int color) => new ColorStateList(color);
    }

    /// <summary>The app's assets: files under the "assets" folder of the app's data folder.</summary>
    public class AssetManager : Java.Lang.Object
    {
        // What the app ships beside its assembly stands for the package's assets.
        static string Root => AppContext.BaseDirectory;

        /// <summary>
        /// Paths are taken relative to AppContext.BaseDirectory instead of the package's assets,
        /// and the overload below ignores accessMode.
        /// </summary>
        public Stream Open(string fileName) => File.OpenRead(Path.Combine(Root, fileName));

        public Stream Open(string fileName, Access accessMode) => Open(fileName);

        public string[] List(string path)
        {
            var folder = Path.Combine(Root, path ?? string.Empty);
            return Directory.Exists(folder) ? Directory.GetFileSystemEntries(folder).Select(Path.GetFileName).ToArray() : new string[0];
        }

        public enum Access
        {
            Unknown = 0,
            Random = 1,
            Streaming = 2,
            Buffer = 3,
        }
    }

    /// <summary>The values of a view's attributes for the attribute ids of a styleable (by attribute name).</summary>
    public class TypedArray : Java.Lang.Object
    {
        readonly IAttributeSet _set;
        readonly int[] _attrs;

        public TypedArray(IAttributeSet set, int[] attrs)
        {
            _set = set;
            _attrs = attrs ?? new int[0];
        }

        public int Length() => _attrs.Length;

        string Raw(int index)
        {
            if (_set == null || index < 0 || index >= _attrs.Length)
            {
                return null;
            }
            string name;
            try
            {
                name = ActivityThread.Current.Resources.GetResourceEntryName(_attrs[index]);
            }
            catch (Resources.NotFoundException)
            {
                return null;
            }
            return _set.GetAttributeValue(null, name);
        }

        public bool HasValue(int index) => Raw(index) != null;

        public void Recycle()
        {
        }

        public string GetString(int index) => Raw(index);

        public Java.Lang.ICharSequence GetText(int index) => Raw(index) is string text ? new Java.Lang.String(text) : null;

        public int GetInt(int index, int defValue) => int.TryParse(Raw(index), out var value) ? value : defValue;

        public int GetInteger(int index, int defValue) => GetInt(index, defValue);

        public bool GetBoolean(int index, bool defValue) => bool.TryParse(Raw(index), out var value) ? value : defValue;

        public float GetFloat(int index, float defValue) => float.TryParse(Raw(index), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var value) ? value : defValue;

        /// <summary>
        /// Text with a unit such as "16dp" fails float parsing and yields defValue, where Android
        /// converts units to pixels.
        /// </summary>
        public float GetDimension(int index, float defValue) => GetFloat(index, defValue);

        public int GetDimensionPixelSize(int index, int defValue) => (int)GetFloat(index, defValue);

        public Android.Graphics.Color GetColor(int index, int defValue) => Raw(index) is string text && text.StartsWith("#") ? Android.Graphics.Color.ParseColor(text) : new Android.Graphics.Color(defValue);

        /// <summary>A reference such as "@layout/item" (or a number) as the resource id.</summary>
        public int GetResourceId(int index, int defValue)
        {
            var text = Raw(index);
            if (text == null)
            {
                return defValue;
            }
            if (int.TryParse(text, out var id))
            {
                return id;
            }
            if (text.StartsWith("@"))
            {
                var found = ActivityThread.Current.Resources.GetIdentifier(text.Substring(1).Replace("+", string.Empty), null, null);
                return found == 0 ? defValue : found;
            }
            return defValue;
        }
    }
}

namespace Android.Content.PM
{
    public enum Permission
    {
        Denied = -1,
        Granted = 0,
    }

    public enum ScreenOrientation
    {
        Unspecified = -1,
        Landscape = 0,
        Portrait = 1,
        User = 2,
        Behind = 3,
        Sensor = 4,
        Nosensor = 5,
        SensorLandscape = 6,
        SensorPortrait = 7,
        ReverseLandscape = 8,
        ReversePortrait = 9,
        FullSensor = 10,
        Locked = 14,
    }

    [Flags]
    public enum ConfigChanges
    {
        Mcc = 1,
        Mnc = 2,
        Locale = 4,
        Touchscreen = 8,
        Keyboard = 16,
        KeyboardHidden = 32,
        Navigation = 64,
        Orientation = 128,
        ScreenLayout = 256,
        UiMode = 512,
        ScreenSize = 1024,
        SmallestScreenSize = 2048,
        Density = 4096,
        LayoutDirection = 8192,
        FontScale = 1073741824,
    }

    public enum LaunchMode
    {
        Multiple = 0,
        SingleTop = 1,
        SingleTask = 2,
        SingleInstance = 3,
    }

    [Flags]
    public enum ForegroundService
    {
        TypeNone = 0,
        TypeLocation = 8,
    }

    [Flags]
    public enum PackageInfoFlags
    {
        Activities = 1,
        MetaData = 128,
        Permissions = 4096,
    }

    [Flags]
    public enum ComponentEnabledState
    {
        Default = 0,
        Enabled = 1,
        Disabled = 2,
    }

    [Flags]
    public enum ComponentEnableOption
    {
        DontKillApp = 1,
    }

    public class PackageInfo : Java.Lang.Object
    {
        public string PackageName { get; set; }

        public string VersionName { get; set; }

        public int VersionCode { get; set; }

        public long LongVersionCode => VersionCode;

        public long FirstInstallTime { get; set; }

        public long LastUpdateTime { get; set; }

        public ApplicationInfo ApplicationInfo { get; set; }
    }

    public class ApplicationInfo : Java.Lang.Object
    {
        public string PackageName { get; set; }

        public string DataDir { get; set; }

        public string SourceDir { get; set; }

        public int TargetSdkVersion { get; set; } = 28;

        public Android.OS.Bundle MetaData { get; set; } = new Android.OS.Bundle();

        /// <summary>
        /// Gives the package name rather than the app label Android would load.
        /// </summary>
        public string LoadLabel(PackageManager pm) => PackageName;
    }

    public class ResolveInfo : Java.Lang.Object
    {
        public ActivityInfo ActivityInfo { get; set; }
    }

    public class ActivityInfo : Java.Lang.Object
    {
        public string Name { get; set; }

        public string PackageName { get; set; }
    }

    /// <summary>Answers for the app's own package (version from ActivityThread) and for packages the host example installs.</summary>
    public class PackageManager : Java.Lang.Object
    {
        public const string FeatureCamera = "android.hardware.camera";
        public const string FeatureCameraAny = "android.hardware.camera.any";
        public const string FeatureLocationGps = "android.hardware.location.gps";
        public const string FeatureBluetooth = "android.hardware.bluetooth";
        public const string FeatureTelephony = "android.hardware.telephony";

        readonly HashSet<string> _packages = new HashSet<string>();
        /// <summary>
        /// Telephony is absent by default; features come only from this set and SetFeature.
        /// </summary>
        readonly HashSet<string> _features = new HashSet<string> { FeatureCamera, FeatureCameraAny, FeatureLocationGps, FeatureBluetooth };

        internal string PackageName => ActivityThread.Current.PackageName;

        /// <summary>Marks another package as installed (for checks such as "is the maps app there").</summary>
        public void Install(string packageName) => _packages.Add(packageName);

        public void SetFeature(string featureName, bool present)
        {
            if (present)
            {
                _features.Add(featureName);
            }
            else
            {
                _features.Remove(featureName);
            }
        }

        public bool HasSystemFeature(string name) => _features.Contains(name);

        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
        {
            var thread = ActivityThread.Current;
            if (packageName == thread.PackageName)
            {
                return new PackageInfo { PackageName = packageName, VersionName = thread.VersionName, VersionCode = thread.VersionCode, ApplicationInfo = GetApplicationInfo(packageName, 0) };
            }
            if (_packages.Contains(packageName))
            {
                return new PackageInfo { PackageName = packageName, VersionName = "1.0", VersionCode = 1 };
            }
            throw new NameNotFoundException(packageName);
        }

        public PackageInfo GetPackageInfo(string packageName, int flags) => GetPackageInfo(packageName, (PackageInfoFlags)flags);

        public ApplicationInfo GetApplicationInfo(string packageName, PackageInfoFlags flags)
        {
            var thread = ActivityThread.Current;
            if (packageName != thread.PackageName && !_packages.Contains(packageName))
            {
                throw new NameNotFoundException(packageName);
            }
            return new ApplicationInfo { PackageName = packageName, DataDir = thread.DataDirectory };
        }

        /// <summary>The app's own launch intent names its launcher activity, as Android's does.</summary>
        public Intent GetLaunchIntentForPackage(string packageName)
        {
            if (packageName == PackageName)
            {
                var launcher = ActivityThread.Current.LauncherActivity();
                return launcher == null ? null : new Intent(Intent.ActionMain).AddCategory(Intent.CategoryLauncher).SetPackage(packageName).SetComponent(new ComponentName(packageName, launcher.FullName));
            }
            return _packages.Contains(packageName) ? new Intent(Intent.ActionMain).SetPackage(packageName) : null;
        }

        /// <summary>
        /// Always empty, and ResolveActivity is always null, so no intent resolves to an activity,
        /// unlike Android.
        /// </summary>
        public IList<ResolveInfo> QueryIntentActivities(Intent intent, PackageInfoFlags flags) => new List<ResolveInfo>();

        public ResolveInfo ResolveActivity(Intent intent, PackageInfoFlags flags) => null;

        public Permission CheckPermission(string permName, string pkgName) => ActivityThread.Current.CheckPermission(permName);

        public void SetComponentEnabledSetting(ComponentName componentName, ComponentEnabledState newState, ComponentEnableOption flags)
        {
        }

        public class NameNotFoundException : Java.Lang.Exception
        {
            public NameNotFoundException()
            {
            }

            public NameNotFoundException(string name) : base(name)
            {
            }
        }
    }
}

namespace Android.OS
{
    public interface IBinder : IJavaObject
    {
    }

    public class Binder : Java.Lang.Object, IBinder
    {
    }

    public interface IInterface : IJavaObject
    {
    }

    public enum WakeLockFlags
    {
        Partial = 1,
        Full = 26,
        ScreenBright = 10,
        ScreenDim = 6,
        AcquireCausesWakeup = 268435456,
    }

    public class PowerManager : Java.Lang.Object
    {
        public bool IsInteractive { get; set; } = true;

        public bool IsScreenOn => IsInteractive;

        public bool IsIgnoringBatteryOptimizations(string packageName) => true;

        public WakeLock NewWakeLock(WakeLockFlags levelAndFlags, string tag) => new WakeLock();

        public class WakeLock : Java.Lang.Object
        {
            public bool IsHeld { get; private set; }

            public void Acquire() => IsHeld = true;

            /// <summary>
            /// The timeout is ignored, so the lock stays held until Release; Android's timed
            /// acquire releases it after the timeout.
            /// </summary>
            public void Acquire(long timeout) => IsHeld = true;

            public void Release() => IsHeld = false;
        }
    }

    public class Vibrator : Java.Lang.Object
    {
        public bool HasVibrator => true;

        public void Vibrate(long milliseconds) => Android.App.ActivityThread.Current.Record("vibrate", null, milliseconds + " ms");

        /// <summary>
        /// repeat is ignored and nothing vibrates; the pattern is only recorded.
        /// </summary>
        public void Vibrate(long[] pattern, int repeat) => Android.App.ActivityThread.Current.Record("vibrate", null, string.Join(",", pattern));

        public void Cancel()
        {
        }
    }

    public class StatFs : Java.Lang.Object
    {
        readonly DriveInfo _drive;

        public StatFs(string path)
        {
            _drive = new DriveInfo(Path.GetPathRoot(Path.GetFullPath(path)));
        }

        public long AvailableBytes => _drive.AvailableFreeSpace;

        public long TotalBytes => _drive.TotalSize;

        public long FreeBytes => _drive.TotalFreeSpace;

        /// <summary>
        /// Fixed at 4096 rather than the file system's block size, so the block counts are bytes
        /// divided by 4096.
        /// </summary>
        public long BlockSizeLong => 4096;

        public long AvailableBlocksLong => AvailableBytes / 4096;

        public long BlockCountLong => TotalBytes / 4096;
    }

    public class StrictMode
    {
        /// <summary>
        /// Policies are discarded, so StrictMode checks never run here.
        /// </summary>
        public static void SetThreadPolicy(ThreadPolicy policy)
        {
        }

        public static void SetVmPolicy(VmPolicy policy)
        {
        }

        public sealed class ThreadPolicy : Java.Lang.Object
        {
            public sealed class Builder : Java.Lang.Object
            {
                public Builder PermitAll() => this;

                public ThreadPolicy Build() => new ThreadPolicy();
            }
        }

        public sealed class VmPolicy : Java.Lang.Object
        {
            public sealed class Builder : Java.Lang.Object
            {
                public VmPolicy Build() => new VmPolicy();
            }
        }
    }
}
