// Stand-in for Mono.Android written for this project: java.io, java.util, android.net.Uri and
// the connectivity service, as plain managed code.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Runtime;

namespace Java.Lang
{
    public class ClassLoader : Object
    {
        public static ClassLoader SystemClassLoader { get; } = new ClassLoader();

        public Class LoadClass(string name) => Class.ForName(name);
    }
}

namespace Java.IO
{
    public interface ISerializable : IJavaObject
    {
    }

    public interface ICloseable : IJavaObject
    {
        void Close();
    }

    /// <summary>A file path, as java.io.File.</summary>
    public class File : Java.Lang.Object, ISerializable
    {
        readonly string _path;

        public File(string pathname)
        {
            _path = pathname ?? string.Empty;
        }

        public File(string parent, string child)
        {
            _path = System.IO.Path.Combine(parent ?? string.Empty, child ?? string.Empty);
        }

        public File(File parent, string child) : this(parent?.Path, child)
        {
        }

        public static string Separator => "/";

        public string Path => _path;

        /// <summary>
        /// GetFullPath removes . and .. but does not follow symbolic links, so CanonicalPath can
        /// differ from java.io.File.getCanonicalPath, which resolves them.
        /// </summary>
        public string AbsolutePath => System.IO.Path.GetFullPath(_path);

        public string CanonicalPath => AbsolutePath;

        public File AbsoluteFile => new File(AbsolutePath);

        public string Name => System.IO.Path.GetFileName(_path.TrimEnd('/'));

        /// <summary>
        /// This is built from the absolute path, so a bare name such as "a.txt" still has a parent
        /// here. java.io.File.getParent returns null for such a name.
        /// </summary>
        public string Parent => System.IO.Path.GetDirectoryName(AbsolutePath);

        public File ParentFile => Parent == null ? null : new File(Parent);

        public bool Exists() => System.IO.File.Exists(_path) || System.IO.Directory.Exists(_path);

        public bool IsFile => System.IO.File.Exists(_path);

        public bool IsDirectory => System.IO.Directory.Exists(_path);

        public bool CanRead() => Exists();

        public bool CanWrite() => true;

        public long Length() => IsFile ? new System.IO.FileInfo(_path).Length : 0;

        public long LastModified() => Exists() ? new DateTimeOffset(System.IO.File.GetLastWriteTimeUtc(_path)).ToUnixTimeMilliseconds() : 0;

        public long FreeSpace => new System.IO.DriveInfo(System.IO.Path.GetPathRoot(AbsolutePath)).AvailableFreeSpace;

        public long UsableSpace => FreeSpace;

        public long TotalSpace => new System.IO.DriveInfo(System.IO.Path.GetPathRoot(AbsolutePath)).TotalSize;

        public bool Mkdir()
        {
            if (Exists())
            {
                return false;
            }
            // CreateDirectory also creates missing parents. So Mkdir succeeds where
            // java.io.File.mkdir returns false, and Mkdirs does the same thing as Mkdir.
            System.IO.Directory.CreateDirectory(_path);
            return true;
        }

        public bool Mkdirs() => Mkdir();

        public bool CreateNewFile()
        {
            if (Exists())
            {
                return false;
            }
            System.IO.File.WriteAllBytes(_path, new byte[0]);
            return true;
        }

        public bool Delete()
        {
            if (IsFile)
            {
                System.IO.File.Delete(_path);
                return true;
            }
            if (IsDirectory && !System.IO.Directory.EnumerateFileSystemEntries(_path).Any())
            {
                System.IO.Directory.Delete(_path);
                return true;
            }
            return false;
        }

        public bool RenameTo(File dest)
        {
            if (IsFile)
            {
                // Move throws on failure, where java.io.File.renameTo reports failure by returning
                // false.
                System.IO.File.Move(_path, dest.Path);
                return true;
            }
            if (IsDirectory)
            {
                System.IO.Directory.Move(_path, dest.Path);
                return true;
            }
            return false;
        }

        public string[] List() => IsDirectory ? System.IO.Directory.GetFileSystemEntries(_path).Select(System.IO.Path.GetFileName).ToArray() : null;

        public File[] ListFiles() => IsDirectory ? System.IO.Directory.GetFileSystemEntries(_path).Select(p => new File(p)).ToArray() : null;

        public static File CreateTempFile(string prefix, string suffix, File directory)
        {
            var folder = directory?.Path ?? System.IO.Path.GetTempPath();
            System.IO.Directory.CreateDirectory(folder);
            var path = System.IO.Path.Combine(folder, prefix + Guid.NewGuid().ToString("N").Substring(0, 12) + (suffix ?? ".tmp"));
            System.IO.File.WriteAllBytes(path, new byte[0]);
            return new File(path);
        }

        public static File CreateTempFile(string prefix, string suffix) => CreateTempFile(prefix, suffix, null);

        public override string ToString() => _path;

        /// <summary>
        /// Files are equal when their absolute paths match, so new File("a") equals a File built
        /// from its absolute path. java.io.File.equals compares the paths as given.
        /// </summary>
        public override bool Equals(object obj) => obj is File other && other.AbsolutePath == AbsolutePath;

        public override int GetHashCode() => AbsolutePath.GetHashCode();
    }

    public class IOException : Java.Lang.Exception
    {
        public IOException()
        {
        }

        public IOException(string message) : base(message)
        {
        }

        public IOException(string message, System.Exception cause) : base(message, cause)
        {
        }
    }

    public class FileNotFoundException : IOException
    {
        public FileNotFoundException()
        {
        }

        public FileNotFoundException(string message) : base(message)
        {
        }
    }

    public class InputStream : Java.Lang.Object
    {
    }

    public class OutputStream : Java.Lang.Object
    {
    }
}

namespace Java.Util
{
    /// <summary>A 128-bit UUID as java.util.UUID.</summary>
    public sealed class UUID : Java.Lang.Object, Java.IO.ISerializable
    {
        readonly Guid _value;

        UUID(Guid value)
        {
            _value = value;
        }

        public static UUID FromString(string name) => new UUID(Guid.Parse(name));

        public static UUID RandomUUID() => new UUID(Guid.NewGuid());

        public static UUID NameUUIDFromBytes(byte[] name)
        {
            using (var md5 = System.Security.Cryptography.MD5.Create())
            {
                var hash = md5.ComputeHash(name);
                hash[6] = (byte)((hash[6] & 0x0f) | 0x30);
                hash[8] = (byte)((hash[8] & 0x3f) | 0x80);
                return FromString(BitConverter.ToString(hash).Replace("-", string.Empty).Insert(8, "-").Insert(13, "-").Insert(18, "-").Insert(23, "-"));
            }
        }

        public override string ToString() => _value.ToString("D");

        public override bool Equals(object obj) => obj is UUID other && other._value == _value;

        public override int GetHashCode() => _value.GetHashCode();
    }

    public sealed class Locale : Java.Lang.Object
    {
        public Locale(string language)
        {
            Language = language ?? string.Empty;
            Country = string.Empty;
        }

        public Locale(string language, string country)
        {
            Language = language ?? string.Empty;
            Country = country ?? string.Empty;
        }

        public string Language { get; }

        public string Country { get; }

        public string DisplayLanguage => Language;

        public string DisplayName => ToString();

        public static Locale Default { get; set; } = FromCulture(System.Globalization.CultureInfo.CurrentCulture);

        public static Locale English { get; } = new Locale("en");

        public static Locale Us { get; } = new Locale("en", "US");

        public static Locale Uk { get; } = new Locale("en", "GB");

        public static Locale French { get; } = new Locale("fr");

        public static Locale Germany { get; } = new Locale("de", "DE");

        public static Locale Italy { get; } = new Locale("it", "IT");

        public static Locale Root { get; } = new Locale(string.Empty);

        public static Locale GetDefault(Category category) => Default;

        public static Locale ForLanguageTag(string languageTag)
        {
            // Splits on both - and _ and takes the second part as the country, so "zh-Hans-CN"
            // gives country "Hans". Locale.forLanguageTag reads Hans as a script and CN as the
            // country.
            var parts = (languageTag ?? string.Empty).Split('-', '_');
            return parts.Length > 1 ? new Locale(parts[0], parts[1]) : new Locale(parts[0]);
        }

        static Locale FromCulture(System.Globalization.CultureInfo culture)
        {
            var name = culture.Name;
            return string.IsNullOrEmpty(name) ? new Locale("en", "US") : ForLanguageTag(name);
        }

        public string ToLanguageTag() => string.IsNullOrEmpty(Country) ? Language : Language + "-" + Country;

        public override string ToString() => string.IsNullOrEmpty(Country) ? Language : Language + "_" + Country;

        public override bool Equals(object obj) => obj is Locale other && other.Language == Language && other.Country == Country;

        public override int GetHashCode() => ToString().GetHashCode();

        public enum Category
        {
            Display = 0,
            Format = 1,
        }
    }

    public class Date : Java.Lang.Object
    {
        public Date()
        {
            Time = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        }

        public Date(long date)
        {
            Time = date;
        }

        public long Time { get; set; }
    }

    public abstract class TimerTask : Java.Lang.Object, Java.Lang.IRunnable
    {
        internal bool Cancelled;

        public abstract void Run();

        public bool Cancel()
        {
            // Returns true on the first call even for a task that was never scheduled.
            // TimerTask.cancel returns true only if it prevented a run.
            var was = !Cancelled;
            Cancelled = true;
            return was;
        }
    }

    public class Timer : Java.Lang.Object
    {
        readonly List<System.Threading.Timer> _timers = new List<System.Threading.Timer>();

        public void Schedule(TimerTask task, long delay)
        {
            // Each task gets its own thread-pool timer, so tasks can run at the same time and
            // overlap. java.util.Timer runs its tasks one after another on a single thread.
            _timers.Add(new System.Threading.Timer(_ =>
            {
                if (!task.Cancelled)
                {
                    task.Run();
                }
            }, null, delay, System.Threading.Timeout.Infinite));
        }

        public void Schedule(TimerTask task, long delay, long period)
        {
            // System.Threading.Timer fires at a fixed period, so Schedule here keeps a fixed rate.
            // java.util.Timer.schedule with a period waits a fixed delay after each run.
            _timers.Add(new System.Threading.Timer(_ =>
            {
                if (!task.Cancelled)
                {
                    task.Run();
                }
            }, null, delay, period));
        }

        public void ScheduleAtFixedRate(TimerTask task, long delay, long period) => Schedule(task, delay, period);

        public void Cancel()
        {
            foreach (var timer in _timers)
            {
                timer.Dispose();
            }
            _timers.Clear();
        }

        /// <summary>
        /// Always returns 0, and the timers of cancelled tasks keep firing and skipping.
        /// Timer.purge removes cancelled tasks and returns how many it removed.
        /// </summary>
        public int Purge() => 0;
    }

    public class Calendar : Java.Lang.Object
    {
        public const int Year = 1;
        public const int Month = 2;
        public const int DayOfMonth = 5;
        public const int HourOfDay = 11;
        public const int Minute = 12;
        public const int Second = 13;

        DateTime _value = DateTime.Now;

        public static Calendar Instance => new Calendar();

        public static Calendar GetInstance(Locale locale) => new Calendar();

        public long TimeInMillis
        {
            get => new DateTimeOffset(_value).ToUnixTimeMilliseconds();
            set => _value = DateTimeOffset.FromUnixTimeMilliseconds(value).LocalDateTime;
        }

        public int Get(int field)
        {
            switch (field)
            {
                case Year: return _value.Year;
                case Month: return _value.Month - 1;
                case DayOfMonth: return _value.Day;
                case HourOfDay: return _value.Hour;
                case Minute: return _value.Minute;
                case Second: return _value.Second;
                default: return 0;
            }
        }

        /// <summary>
        /// Throws for out-of-range values such as month 12, where a lenient java.util.Calendar
        /// rolls them into the next year.
        /// </summary>
        public void Set(int year, int month, int date) => _value = new DateTime(year, month + 1, date, _value.Hour, _value.Minute, _value.Second);
    }

    public interface IEventListener : IJavaObject
    {
    }

    public class ConcurrentModificationException : Java.Lang.RuntimeException
    {
    }
}

namespace Android.Net
{
    /// <summary>A URI (android.net.Uri) over System.Uri, keeping the text it was parsed from.</summary>
    public class Uri : Java.Lang.Object, Android.OS.IParcelable
    {
        readonly string _text;
        readonly System.Uri _uri;

        Uri(string text)
        {
            _text = text ?? string.Empty;
            System.Uri.TryCreate(_text, UriKind.Absolute, out _uri);
        }

        public static Uri Parse(string uriString) => new Uri(uriString);

        public static Uri FromFile(Java.IO.File file) => new Uri("file://" + file.AbsolutePath);

        public static Uri FromParts(string scheme, string ssp, string fragment) => new Uri(scheme + ":" + ssp + (fragment == null ? string.Empty : "#" + fragment));

        /// <summary>
        /// The segment is escaped, so "a/b" becomes a%2Fb. android.net.Uri.withAppendedPath appends
        /// the segment as already encoded.
        /// </summary>
        public static Uri WithAppendedPath(Uri baseUri, string pathSegment) => new Uri(baseUri._text.TrimEnd('/') + "/" + System.Uri.EscapeDataString(pathSegment));

        public static Uri Empty { get; } = new Uri(string.Empty);

        public static string Encode(string s) => System.Uri.EscapeDataString(s ?? string.Empty);

        public static string Decode(string s) => System.Uri.UnescapeDataString(s ?? string.Empty);

        public string Scheme => _uri?.Scheme ?? (_text.Contains(":") ? _text.Substring(0, _text.IndexOf(':')) : null);

        public string Host => _uri?.Host;

        public string Authority => _uri?.Authority;

        /// <summary>
        /// System.Uri gives the scheme's default port, 80 for an http URI without a port.
        /// android.net.Uri.getPort returns -1 in that case.
        /// </summary>
        public int Port => _uri?.Port ?? -1;

        public string Path => _uri != null ? System.Uri.UnescapeDataString(_uri.AbsolutePath) : _text;

        public string EncodedPath => _uri?.AbsolutePath ?? _text;

        public string Query => _uri == null || _uri.Query.Length == 0 ? null : System.Uri.UnescapeDataString(_uri.Query.Substring(1));

        public string Fragment => _uri == null || _uri.Fragment.Length == 0 ? null : _uri.Fragment.Substring(1);

        public string LastPathSegment => PathSegments.LastOrDefault();

        public IList<string> PathSegments => (Path ?? string.Empty).Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries).ToList();

        public string SchemeSpecificPart => _text.Contains(":") ? _text.Substring(_text.IndexOf(':') + 1) : _text;

        public bool IsAbsolute => Scheme != null;

        public string GetQueryParameter(string key)
        {
            var query = _uri?.Query;
            if (string.IsNullOrEmpty(query))
            {
                return null;
            }
            foreach (var pair in query.TrimStart('?').Split('&'))
            {
                var equals = pair.IndexOf('=');
                var name = System.Uri.UnescapeDataString(equals < 0 ? pair : pair.Substring(0, equals));
                if (name == key)
                {
                    return equals < 0 ? string.Empty : System.Uri.UnescapeDataString(pair.Substring(equals + 1).Replace('+', ' '));
                }
            }
            return null;
        }

        public Builder BuildUpon() => new Builder(_text);

        public override string ToString() => _text;

        public override bool Equals(object obj) => obj is Uri other && other._text == _text;

        public override int GetHashCode() => _text.GetHashCode();

        public int DescribeContents() => 0;

        public void WriteToParcel(Android.OS.Parcel dest, Android.OS.ParcelableWriteFlags flags) => dest.WriteString(_text);

        public sealed class Builder : Java.Lang.Object
        {
            string _scheme;
            string _authority;
            readonly List<string> _path = new List<string>();
            readonly List<string> _query = new List<string>();

            public Builder()
            {
            }

            internal Builder(string text)
            {
                // System.Uri throws for relative text, so BuildUpon fails where
                // android.net.Uri.buildUpon works on any URI. Any fragment is dropped.
                var uri = new System.Uri(text);
                _scheme = uri.Scheme;
                _authority = uri.Authority;
                _path.AddRange(uri.AbsolutePath.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries));
                if (uri.Query.Length > 1)
                {
                    _query.AddRange(uri.Query.Substring(1).Split('&'));
                }
            }

            public Builder Scheme(string scheme)
            {
                _scheme = scheme;
                return this;
            }

            public Builder Authority(string authority)
            {
                _authority = authority;
                return this;
            }

            public Builder AppendPath(string newSegment)
            {
                _path.Add(System.Uri.EscapeDataString(newSegment));
                return this;
            }

            public Builder AppendEncodedPath(string newSegment)
            {
                _path.AddRange(newSegment.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries));
                return this;
            }

            public Builder AppendQueryParameter(string key, string value)
            {
                _query.Add(System.Uri.EscapeDataString(key) + "=" + System.Uri.EscapeDataString(value ?? string.Empty));
                return this;
            }

            public Uri Build() => new Uri(_scheme + "://" + _authority + "/" + string.Join("/", _path) + (_query.Count > 0 ? "?" + string.Join("&", _query) : string.Empty));
        }
    }

    public enum ConnectivityType
    {
        Mobile = 0,
        Wifi = 1,
        Ethernet = 9,
    }

    public class NetworkInfo : Java.Lang.Object
    {
        public bool IsConnected { get; set; } = true;

        public bool IsConnectedOrConnecting => IsConnected;

        public bool IsAvailable => IsConnected;

        public ConnectivityType Type { get; set; } = ConnectivityType.Wifi;

        public string TypeName => Type.ToString().ToUpperInvariant();
    }

    /// <summary>Connectivity: the network is up unless the host example says otherwise.</summary>
    public class ConnectivityManager : Java.Lang.Object
    {
        public const string ConnectivityAction = "android.net.conn.CONNECTIVITY_CHANGE";

        /// <summary>
        /// The network counts as connected over Wi-Fi until a caller changes these properties,
        /// whatever the host's real network state is.
        /// </summary>
        public NetworkInfo ActiveNetworkInfo { get; set; } = new NetworkInfo();

        public NetworkInfo GetNetworkInfo(ConnectivityType networkType) => ActiveNetworkInfo?.Type == networkType ? ActiveNetworkInfo : null;

        public NetworkInfo[] GetAllNetworkInfo() => ActiveNetworkInfo == null ? new NetworkInfo[0] : new[] { ActiveNetworkInfo };
    }
}

namespace Java.Lang
{
    public static class Math
    {
        public const double E = System.Math.E;
        public const double Pi = System.Math.PI;

        public static double Sin(double a) => System.Math.Sin(a);

        public static double Cos(double a) => System.Math.Cos(a);

        public static double Tan(double a) => System.Math.Tan(a);

        public static double Asin(double a) => System.Math.Asin(a);

        public static double Acos(double a) => System.Math.Acos(a);

        public static double Atan(double a) => System.Math.Atan(a);

        public static double Atan2(double y, double x) => System.Math.Atan2(y, x);

        public static double Sqrt(double a) => System.Math.Sqrt(a);

        public static double Pow(double a, double b) => System.Math.Pow(a, b);

        public static double Abs(double a) => System.Math.Abs(a);

        public static double ToRadians(double angdeg) => angdeg / 180.0 * System.Math.PI;

        public static double ToDegrees(double angrad) => angrad * 180.0 / System.Math.PI;

        public static long Round(double a) => (long)System.Math.Floor(a + 0.5);
    }
}

namespace Android
{
    /// <summary>The platform's permission names (android.Manifest).</summary>
    public static class Manifest
    {
        public static class Permission
        {
            public const string AccessBackgroundLocation = "android.permission.ACCESS_BACKGROUND_LOCATION";
            public const string AccessCoarseLocation = "android.permission.ACCESS_COARSE_LOCATION";
            public const string AccessFineLocation = "android.permission.ACCESS_FINE_LOCATION";
            public const string Camera = "android.permission.CAMERA";
            public const string ReadExternalStorage = "android.permission.READ_EXTERNAL_STORAGE";
            public const string WriteExternalStorage = "android.permission.WRITE_EXTERNAL_STORAGE";
            public const string CallPhone = "android.permission.CALL_PHONE";
            public const string ReadPhoneState = "android.permission.READ_PHONE_STATE";
            public const string Bluetooth = "android.permission.BLUETOOTH";
            public const string BluetoothAdmin = "android.permission.BLUETOOTH_ADMIN";
            public const string Internet = "android.permission.INTERNET";
            public const string WriteSettings = "android.permission.WRITE_SETTINGS";
            public const string ReceiveSms = "android.permission.RECEIVE_SMS";
            public const string ReadSms = "android.permission.READ_SMS";
        }
    }
}

namespace Android.Runtime
{
    /// <summary>Resource ids need no fixing up here: the ids of the Resource classes are used as they are.</summary>
    public static class ResourceIdManager
    {
        public static void UpdateIdValues()
        {
            Android.App.ActivityThread.Current.Resources.Reindex();
        }
    }
}
