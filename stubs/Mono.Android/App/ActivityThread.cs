// Stand-in for Mono.Android written for this project: the part of the Android system that runs
// the app's components. The host example sets the data folder, starts the launcher activity and
// drives the lifecycle through this class; what the app shows (toasts, dialogs) is recorded here.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;

namespace Android.App
{
    /// <summary>One thing the app showed to the user (a toast, a dialog, a snackbar, a notification).</summary>
    public sealed class ShownMessage
    {
        public ShownMessage(string kind, string title, string text)
        {
            Kind = kind;
            Title = title;
            Text = text;
            Time = DateTime.Now;
        }

        public string Kind { get; }

        public string Title { get; }

        public string Text { get; }

        public DateTime Time { get; }

        public override string ToString() => "[" + Kind + "] " + (string.IsNullOrEmpty(Title) ? string.Empty : Title + ": ") + Text;
    }

    public sealed class ActivityThread
    {
        static ActivityThread _current = new ActivityThread();
        readonly List<Activity> _activities = new List<Activity>();
        readonly List<KeyValuePair<BroadcastReceiver, IntentFilter>> _receivers = new List<KeyValuePair<BroadcastReceiver, IntentFilter>>();
        readonly Dictionary<Type, Service> _services = new Dictionary<Type, Service>();
        readonly List<ShownMessage> _shown = new List<ShownMessage>();
        readonly Dictionary<string, Java.Lang.Object> _systemServices = new Dictionary<string, Java.Lang.Object>();
        readonly HashSet<string> _deniedPermissions = new HashSet<string>();
        string _dataDirectory;

        public static ActivityThread Current => _current;

        /// <summary>The app's data folder (/data/data/package on a phone).</summary>
        public string DataDirectory
        {
            get
            {
                // Unlike a device, the folder comes from an environment variable, or else an
                // AppData folder under the working folder. It is created on every read.
                if (_dataDirectory == null)
                {
                    var configured = System.Environment.GetEnvironmentVariable("PELVIDOR_APP_DATA");
                    _dataDirectory = Path.GetFullPath(string.IsNullOrEmpty(configured) ? "AppData" : configured);
                }
                Directory.CreateDirectory(_dataDirectory);
                return _dataDirectory;
            }
            set => _dataDirectory = value;
        }

        public string PackageName { get; set; } = "com.standin.app";

        public string VersionName { get; set; } = "1.0";

        public int VersionCode { get; set; } = 1;

        public PackageManager PackageManager { get; } = new PackageManager();

        public Resources Resources { get; } = new Resources();

        public AssetManager Assets { get; } = new AssetManager();

        public ContentResolver ContentResolver { get; set; } = new FileContentResolver();

        /// <summary>The application object (the app's Application subclass, or a plain one).</summary>
        public Application Application { get; private set; }

        /// <summary>Activities alive, the one on top last.</summary>
        public IReadOnlyList<Activity> Activities => _activities;

        public Activity TopActivity => _activities.LastOrDefault(a => !a.IsFinishing);

        /// <summary>Messages the app showed, oldest first.</summary>
        public IReadOnlyList<ShownMessage> Shown
        {
            get
            {
                lock (_shown)
                {
                    return _shown.ToList();
                }
            }
        }

        /// <summary>Raised for every message the app shows.</summary>
        public event EventHandler<ShownMessage> MessageShown;

        /// <summary>
        /// The host example may answer intents that no activity of the app handles (the camera,
        /// the dialer, settings screens): return true when handled.
        /// </summary>
        public Func<Activity, Intent, int, bool> ExternalIntentHandler { get; set; }

        /// <summary>Raised when the process is asked to end (Process.KillProcess, FinishAffinity of the last activity).</summary>
        public event EventHandler ProcessKilled;

        public void Record(string kind, string title, string text)
        {
            var message = new ShownMessage(kind, title, text);
            lock (_shown)
            {
                _shown.Add(message);
            }
            MessageShown?.Invoke(this, message);
        }

        /// <summary>
        /// Only raises ProcessKilled here, and nothing actually ends.
        /// </summary>
        public void KillProcess(int pid) => ProcessKilled?.Invoke(this, EventArgs.Empty);

        #region Permissions

        /// <summary>Denies a permission (all are granted unless the host example denies them).</summary>
        public void SetPermission(string permission, bool granted)
        {
            if (granted)
            {
                _deniedPermissions.Remove(permission);
            }
            else
            {
                _deniedPermissions.Add(permission);
            }
        }

        /// <summary>
        /// Every permission counts as granted here unless SetPermission denied it. On Android,
        /// dangerous permissions start out denied until the user grants them.
        /// </summary>
        public Permission CheckPermission(string permission) => _deniedPermissions.Contains(permission) ? Permission.Denied : Permission.Granted;

        #endregion

        #region System services

        public void SetSystemService(string name, Java.Lang.Object service) => _systemServices[name] = service;

        internal Java.Lang.Object GetSystemService(Context context, string name)
        {
            Java.Lang.Object service;
            if (_systemServices.TryGetValue(name, out service))
            {
                return service;
            }
            switch (name)
            {
                case Context.LayoutInflaterService:
                    return Android.Views.LayoutInflater.From(context);
                case Context.InputMethodService:
                    return Remember(name, new Android.Views.InputMethods.InputMethodManager());
                case Context.NotificationService:
                    return Remember(name, new NotificationManager());
                case Context.WindowService:
                    return Remember(name, new Android.Views.WindowManagerImpl());
                case Context.LocationService:
                    return Remember(name, new Android.Locations.LocationManager());
                case Context.ConnectivityService:
                    return Remember(name, new Android.Net.ConnectivityManager());
                case Context.VibratorService:
                    return Remember(name, new Vibrator());
                case Context.PowerService:
                    return Remember(name, new PowerManager());
                case Context.ActivityService:
                    return Remember(name, new ActivityManager());
                case Context.AlarmService:
                    return Remember(name, new AlarmManager());
                case Context.AudioService:
                    return Remember(name, new Android.Media.AudioManager());
                case Context.KeyguardService:
                    return Remember(name, new KeyguardManager());
                case Context.TelephonyService:
                    return Remember(name, new Android.Telephony.TelephonyManager());
                default:
                    return SystemServiceFactory?.Invoke(context, name);
            }
        }

        /// <summary>Other stand-ins (location, connectivity, telephony, ...) make their services here.</summary>
        public static Func<Context, string, Java.Lang.Object> SystemServiceFactory { get; set; }

        Java.Lang.Object Remember(string name, Java.Lang.Object service)
        {
            _systemServices[name] = service;
            return service;
        }

        #endregion

        #region Application and activities

        /// <summary>Creates the application object (once), as the system does before any activity.</summary>
        public Application EnsureApplication(Type applicationType = null)
        {
            if (Application == null)
            {
                var type = applicationType ?? FindApplicationType() ?? typeof(Application);
                Application = (Application)Activator.CreateInstance(type, true);
                Application.AttachBase(null);
                Application.Context = Application;
                Application.OnCreate();
            }
            return Application;
        }

        static Type FindApplicationType()
        {
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (System.Reflection.ReflectionTypeLoadException e)
                {
                    types = e.Types.Where(t => t != null).ToArray();
                }
                var found = types.FirstOrDefault(t => typeof(Application).IsAssignableFrom(t) && t != typeof(Application) && !t.IsAbstract
                    && t.GetCustomAttributes(typeof(ApplicationAttribute), false).Length > 0);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        /// <summary>The launcher activity: [Activity(MainLauncher = true)] or the activity whose IntentFilter has MAIN and LAUNCHER.</summary>
        public static Type FindLauncherActivity(System.Reflection.Assembly assembly) => assembly.GetTypes().FirstOrDefault(IsLauncher);

        /// <summary>The app's launcher activity, among the loaded assemblies.</summary>
        public Type LauncherActivity() => AppTypes().FirstOrDefault(IsLauncher);

        static bool IsLauncher(Type t)
        {
            return typeof(Activity).IsAssignableFrom(t)
                && (t.GetCustomAttributes(typeof(ActivityAttribute), false).Cast<ActivityAttribute>().Any(a => a.MainLauncher)
                    || t.GetCustomAttributes(typeof(IntentFilterAttribute), false).Cast<IntentFilterAttribute>().Any(f => f.Actions.Contains(Intent.ActionMain) && (f.Categories ?? new string[0]).Contains(Intent.CategoryLauncher)));
        }

        /// <summary>Starts an activity of the given type and runs it up to resumed.</summary>
        public Activity Launch(Type activityType, Intent intent = null, Bundle savedInstanceState = null)
        {
            EnsureApplication();
            var activity = (Activity)Activator.CreateInstance(activityType, true);
            activity.Attach(Application, intent ?? new Intent(Application, activityType), -1, null);
            var previous = TopActivity;
            _activities.Add(activity);
            previous?.PerformPause();
            RunUp(activity, savedInstanceState);
            if (previous != null && !previous.IsFinishing && TopActivity != previous)
            {
                previous.PerformStop();
            }
            FlushFinished();
            return activity;
        }

        /// <summary>Create, start, resume; an activity that finishes itself on the way stops there.</summary>
        static void RunUp(Activity activity, Bundle savedInstanceState)
        {
            activity.PerformCreate(savedInstanceState);
            if (activity.IsFinishing)
            {
                return;
            }
            activity.PerformStart();
            activity.PerformPostCreate(savedInstanceState);
            if (activity.IsFinishing)
            {
                return;
            }
            activity.PerformResume();
        }

        Type ResolveActivity(Intent intent)
        {
            var component = intent.Component;
            if (component == null)
            {
                if (intent.Action == null)
                {
                    return null;
                }
                if (intent.Action == Intent.ActionMain)
                {
                    return LauncherActivity();
                }
                return AppTypes().FirstOrDefault(t => typeof(Activity).IsAssignableFrom(t)
                    && t.GetCustomAttributes(typeof(IntentFilterAttribute), false).Cast<IntentFilterAttribute>().Any(f => f.Actions.Contains(intent.Action)));
            }
            return component.Type ?? AppTypes().FirstOrDefault(t => t.FullName == component.ClassName || ActivityName(t) == component.ClassName);
        }

        static string ActivityName(Type t)
        {
            var attribute = t.GetCustomAttributes(typeof(ActivityAttribute), false).Cast<ActivityAttribute>().FirstOrDefault();
            return attribute?.Name;
        }

        static IEnumerable<Type> AppTypes()
        {
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic))
            {
                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (System.Reflection.ReflectionTypeLoadException e)
                {
                    types = e.Types.Where(t => t != null).ToArray();
                }
                foreach (var type in types)
                {
                    yield return type;
                }
            }
        }

        internal void StartActivity(Context from, Intent intent, int requestCode, Bundle options)
        {
            var caller = from as Activity;
            var type = ResolveActivity(intent);
            if (type == null || !typeof(Activity).IsAssignableFrom(type))
            {
                // An intent that no app activity resolves goes to the handler, or else is
                // recorded, with Canceled delivered to a caller waiting for a result. Android's
                // StartActivity throws ActivityNotFoundException instead.
                if (ExternalIntentHandler != null && ExternalIntentHandler(caller, intent, requestCode))
                {
                    return;
                }
                Record("intent", intent.Action, intent.DataString ?? intent.ToString());
                if (caller != null && requestCode >= 0)
                {
                    caller.DeliverResult(requestCode, Result.Canceled, null);
                }
                return;
            }
            var singleTop = (intent.Flags & ActivityFlags.SingleTop) != 0 || type.GetCustomAttributes(typeof(ActivityAttribute), false).Cast<ActivityAttribute>().Any(a => a.LaunchMode == Android.Content.PM.LaunchMode.SingleTop);
            // ClearTask takes effect here on its own, while Android applies it only together with
            // NewTask.
            if ((intent.Flags & ActivityFlags.ClearTask) != 0)
            {
                foreach (var old in _activities.ToList())
                {
                    old.MarkFinishing();
                }
            }
            else if ((intent.Flags & ActivityFlags.ClearTop) != 0)
            {
                var existing = _activities.LastOrDefault(a => a.GetType() == type && !a.IsFinishing);
                if (existing != null)
                {
                    // The activities above the existing one end; it gets the intent itself when single top.
                    foreach (var above in _activities.Skip(_activities.IndexOf(existing) + 1).ToList())
                    {
                        above.MarkFinishing();
                    }
                    if (singleTop)
                    {
                        FlushFinished();
                        existing.PerformNewIntent(intent);
                        return;
                    }
                    existing.MarkFinishing();
                }
            }
            var previous = TopActivity;
            if (previous != null && previous.GetType() == type && singleTop)
            {
                previous.PerformNewIntent(intent);
                return;
            }
            EnsureApplication();
            var activity = (Activity)Activator.CreateInstance(type, true);
            activity.Attach(Application, intent, requestCode, caller);
            _activities.Add(activity);
            previous?.PerformPause();
            foreach (var ending in _activities.Where(a => a.IsFinishing && a != activity).ToList())
            {
                ending.PerformPause();
            }
            RunUp(activity, null);
            if (previous != null && !previous.IsFinishing && TopActivity != previous)
            {
                previous.PerformStop();
            }
            FlushFinished();
        }

        /// <summary>An outside screen the app started for a result answers (the host example handled the intent).</summary>
        public void DeliverResult(Activity activity, int requestCode, Result resultCode, Intent data) => activity.DeliverResult(requestCode, resultCode, data);

        /// <summary>The user presses back: an open dialog takes it (cancelled, when it may be), else the top activity.</summary>
        public void Back()
        {
            var dialog = Dialog.Open.LastOrDefault(d => d.IsShowing);
            if (dialog != null)
            {
                dialog.OnBackPressed();
                return;
            }
            TopActivity?.OnBackPressed();
            FlushFinished();
        }

        internal void Finished(Activity activity)
        {
            FlushFinished();
        }

        void FlushFinished()
        {
            foreach (var activity in _activities.Where(a => a.IsFinishing && !a.IsDestroyed).ToList())
            {
                var wasTop = _activities.LastOrDefault() == activity;
                _activities.Remove(activity);
                // The finishing activity is paused, stopped and destroyed before the next one
                // restarts and resumes. Android resumes the next one first and stops and destroys
                // the finishing one afterwards.
                activity.PerformPause();
                activity.PerformStop();
                activity.PerformDestroy();
                var next = TopActivity;
                if (wasTop && next != null)
                {
                    if (activity.ResultTo == next && activity.RequestCode >= 0)
                    {
                        next.DeliverResult(activity.RequestCode, activity.ResultCode, activity.ResultData);
                    }
                    next.PerformRestart();
                    next.PerformStart();
                    next.PerformResume();
                }
            }
        }

        /// <summary>The app goes to the background (home key) and comes back.</summary>
        public void Background()
        {
            var top = TopActivity;
            top?.PerformPause();
            top?.PerformStop();
        }

        public void Foreground()
        {
            var top = TopActivity;
            top?.PerformRestart();
            top?.PerformStart();
            top?.PerformResume();
        }

        #endregion

        #region Services

        /// <summary>
        /// An intent without a component is recorded and gives null here, where Android throws
        /// IllegalArgumentException for an implicit service intent.
        /// </summary>
        internal ComponentName StartService(Context from, Intent intent)
        {
            var type = ResolveService(intent);
            if (type == null)
            {
                Record("intent", "service", intent.ToString());
                return null;
            }
            EnsureApplication();
            Service service;
            if (!_services.TryGetValue(type, out service))
            {
                service = (Service)Activator.CreateInstance(type, true);
                service.AttachBase(Application);
                _services[type] = service;
                service.OnCreate();
            }
            service.PerformStart(intent);
            return new ComponentName(PackageName, type.FullName);
        }

        internal bool StopService(Intent intent)
        {
            // The service is destroyed here even while clients are bound to it, while Android
            // keeps a bound service alive until they unbind.
            var type = ResolveService(intent);
            Service service;
            if (type != null && _services.TryGetValue(type, out service))
            {
                _services.Remove(type);
                service.OnDestroy();
                return true;
            }
            return false;
        }

        internal bool BindService(Context from, Intent intent, IServiceConnection connection)
        {
            var type = ResolveService(intent);
            if (type == null)
            {
                return false;
            }
            EnsureApplication();
            Service service;
            if (!_services.TryGetValue(type, out service))
            {
                service = (Service)Activator.CreateInstance(type, true);
                service.AttachBase(Application);
                _services[type] = service;
                service.OnCreate();
            }
            // OnBind runs on every bind here, and the connection is told at once on the calling
            // thread. Android calls OnBind once per intent, reuses the binder, and connects
            // asynchronously on the main thread.
            var binder = service.OnBind(intent);
            connection?.OnServiceConnected(new ComponentName(PackageName, type.FullName), binder);
            return true;
        }

        static Type ResolveService(Intent intent)
        {
            if (intent.Component?.Type != null)
            {
                return intent.Component.Type;
            }
            if (intent.Component != null)
            {
                return AppTypes().FirstOrDefault(t => typeof(Service).IsAssignableFrom(t) && t.FullName == intent.Component.ClassName);
            }
            return null;
        }

        #endregion

        #region Broadcasts

        readonly Dictionary<string, Intent> _sticky = new Dictionary<string, Intent>();

        /// <summary>Keeps a sticky broadcast (such as the battery state) that RegisterReceiver returns.</summary>
        public void SetStickyBroadcast(Intent intent)
        {
            lock (_sticky)
            {
                _sticky[intent.Action] = intent;
            }
        }

        /// <summary>The battery level the device reports (0..100).</summary>
        public int BatteryLevel
        {
            set => SetStickyBroadcast(new Intent(Intent.ActionBatteryChanged).PutExtra(Android.OS.BatteryManager.ExtraLevel, value).PutExtra(Android.OS.BatteryManager.ExtraScale, 100));
        }

        internal Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter)
        {
            Intent sticky = null;
            lock (_sticky)
            {
                if (!_sticky.ContainsKey(Intent.ActionBatteryChanged))
                {
                    // Without SetStickyBroadcast or BatteryLevel, the battery is reported full
                    // here (level 100 of scale 100) rather than a measured charge.
                    _sticky[Intent.ActionBatteryChanged] = new Intent(Intent.ActionBatteryChanged).PutExtra(Android.OS.BatteryManager.ExtraLevel, 100).PutExtra(Android.OS.BatteryManager.ExtraScale, 100);
                }
                for (var i = 0; filter != null && i < filter.CountActions() && sticky == null; i++)
                {
                    _sticky.TryGetValue(filter.GetAction(i), out sticky);
                }
            }
            if (receiver != null)
            {
                lock (_receivers)
                {
                    _receivers.Add(new KeyValuePair<BroadcastReceiver, IntentFilter>(receiver, filter));
                }
            }
            return sticky == null ? null : new Intent(sticky);
        }

        internal void UnregisterReceiver(BroadcastReceiver receiver)
        {
            lock (_receivers)
            {
                if (_receivers.RemoveAll(r => r.Key == receiver) == 0)
                {
                    throw new Java.Lang.IllegalArgumentException("Receiver not registered: " + receiver);
                }
            }
        }

        /// <summary>Delivers a broadcast to the registered receivers and to receivers declared with [BroadcastReceiver] and [IntentFilter].</summary>
        public void SendBroadcast(Context from, Intent intent)
        {
            List<BroadcastReceiver> targets;
            lock (_receivers)
            {
                // Receivers run here one after another on the calling thread before SendBroadcast
                // returns, while Android delivers broadcasts asynchronously on the main thread.
                targets = _receivers.Where(r => intent.Component == null ? r.Value != null && r.Value.Matches(intent) : r.Key.GetType() == intent.Component.Type).Select(r => r.Key).ToList();
            }
            var context = (Context)Application ?? from;
            foreach (var declared in DeclaredReceivers(intent))
            {
                if (!targets.Any(t => t.GetType() == declared))
                {
                    targets.Add((BroadcastReceiver)Activator.CreateInstance(declared, true));
                }
            }
            foreach (var receiver in targets)
            {
                receiver.OnReceive(context, intent);
            }
        }

        IEnumerable<Type> DeclaredReceivers(Intent intent)
        {
            if (intent.Component?.Type != null)
            {
                return typeof(BroadcastReceiver).IsAssignableFrom(intent.Component.Type) ? new[] { intent.Component.Type } : new Type[0];
            }
            if (intent.Action == null)
            {
                return new Type[0];
            }
            return AppTypes().Where(t => typeof(BroadcastReceiver).IsAssignableFrom(t) && !t.IsAbstract
                && t.GetCustomAttributes(typeof(BroadcastReceiverAttribute), false).Length > 0
                && t.GetCustomAttributes(typeof(IntentFilterAttribute), false).Cast<IntentFilterAttribute>().Any(f => f.Actions.Contains(intent.Action))
                && t.GetConstructor(Type.EmptyTypes) != null).ToList();
        }

        #endregion
    }

    /// <summary>Opens content:// and file:// URIs as files of the app's data folder.</summary>
    internal sealed class FileContentResolver : ContentResolver
    {
        static string PathOf(Android.Net.Uri uri)
        {
            var path = uri.Path ?? uri.ToString();
            return File.Exists(path) || uri.Scheme == "file" ? path : Path.Combine(ActivityThread.Current.DataDirectory, "content", uri.Authority ?? string.Empty, path.TrimStart('/'));
        }

        public override Stream OpenInputStream(Android.Net.Uri uri) => File.OpenRead(PathOf(uri));

        public override Stream OpenOutputStream(Android.Net.Uri uri)
        {
            var path = PathOf(uri);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            return File.Create(path);
        }

        public override string GetType(Android.Net.Uri uri)
        {
            switch (Path.GetExtension(uri.Path ?? string.Empty).ToLowerInvariant())
            {
                case ".jpg":
                case ".jpeg": return "image/jpeg";
                case ".png": return "image/png";
                case ".pdf": return "application/pdf";
                default: return "application/octet-stream";
            }
        }

        /// <summary>
        /// Always null here, so no provider rows are ever found, and GetType goes only by the file
        /// extension.
        /// </summary>
        public override Android.Database.ICursor Query(Android.Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder) => null;

        public override int Delete(Android.Net.Uri url, string where, string[] selectionArgs)
        {
            var path = PathOf(url);
            if (!File.Exists(path))
            {
                return 0;
            }
            File.Delete(path);
            return 1;
        }
    }
}
