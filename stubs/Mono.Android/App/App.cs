// Stand-in for Mono.Android written for this project: android.app. Activities get their lifecycle
// calls from ActivityThread (driven by the host example); dialogs record what they show.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace Android.App
{
    public enum Result
    {
        Canceled = 0,
        FirstUser = 1,
        Ok = -1,
    }

    #region Attributes (manifest)

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class ActivityAttribute : Attribute
    {
        public bool MainLauncher { get; set; }

        public string Label { get; set; }

        public string Icon { get; set; }

        public string RoundIcon { get; set; }

        public string Theme { get; set; }

        public string Name { get; set; }

        public bool NoHistory { get; set; }

        public bool Exported { get; set; }

        public bool Enabled { get; set; }

        public bool AlwaysRetainTaskState { get; set; }

        public bool ExcludeFromRecents { get; set; }

        public bool HardwareAccelerated { get; set; }

        public bool ResizeableActivity { get; set; }

        public string TaskAffinity { get; set; }

        public string ParentActivity { get; set; }

        public LaunchMode LaunchMode { get; set; }

        public ScreenOrientation ScreenOrientation { get; set; }

        public ConfigChanges ConfigurationChanges { get; set; }

        public SoftInput WindowSoftInputMode { get; set; }

        public Type ParentActivityType { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Assembly, AllowMultiple = false, Inherited = false)]
    public sealed class ApplicationAttribute : Attribute
    {
        public string Label { get; set; }

        public string Icon { get; set; }

        public string Theme { get; set; }

        public string Name { get; set; }

        public bool Debuggable { get; set; }

        public bool AllowBackup { get; set; }

        public bool LargeHeap { get; set; }

        public bool HardwareAccelerated { get; set; }

        public bool UsesCleartextTraffic { get; set; }

        public string NetworkSecurityConfig { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class ServiceAttribute : Attribute
    {
        public string Name { get; set; }

        public string Label { get; set; }

        public bool Exported { get; set; }

        public bool Enabled { get; set; }

        public string Permission { get; set; }

        public string Process { get; set; }

        public bool IsolatedProcess { get; set; }

        public Android.Content.PM.ForegroundService ForegroundServiceType { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions)
        {
            Actions = actions;
        }

        public string[] Actions { get; }

        public string[] Categories { get; set; }

        public string DataScheme { get; set; }

        public string DataHost { get; set; }

        public string DataMimeType { get; set; }

        public string DataPath { get; set; }

        public string DataPathPrefix { get; set; }

        public int Priority { get; set; }

        public string Label { get; set; }

        public string Icon { get; set; }

        public bool AutoVerify { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Assembly, AllowMultiple = true, Inherited = false)]
    public sealed class MetaDataAttribute : Attribute
    {
        public MetaDataAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public string Value { get; set; }

        public string Resource { get; set; }
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class UsesPermissionAttribute : Attribute
    {
        public UsesPermissionAttribute()
        {
        }

        public UsesPermissionAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; set; }

        public int MaxSdkVersion { get; set; }
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class UsesFeatureAttribute : Attribute
    {
        public UsesFeatureAttribute()
        {
        }

        public UsesFeatureAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; set; }

        public bool Required { get; set; }
    }

    #endregion

    /// <summary>The app's application object; Context gives the one the system created.</summary>
    public class Application : ContextWrapper
    {
        static Context _context;

        public Application()
        {
        }

        protected Application(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>The application context; made on first use when the host example did not start the app yet.</summary>
        public static Context Context
        {
            get => _context ?? ActivityThread.Current.EnsureApplication();
            internal set => _context = value;
        }

        public static Handler SynchronizationContext => new Handler(Looper.MainLooper);

        public override Context ApplicationContext => this;

        public virtual void OnCreate()
        {
        }

        public virtual void OnTerminate()
        {
        }

        public virtual void OnLowMemory()
        {
        }

        public virtual void OnTrimMemory(Android.Content.TrimMemory level)
        {
        }

        public virtual void OnConfigurationChanged(Configuration newConfig)
        {
        }

        readonly List<IActivityLifecycleCallbacks> _lifecycleCallbacks = new List<IActivityLifecycleCallbacks>();

        public void RegisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks callback) => _lifecycleCallbacks.Add(callback);

        public void UnregisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks callback) => _lifecycleCallbacks.Remove(callback);

        internal IEnumerable<IActivityLifecycleCallbacks> LifecycleCallbacks => _lifecycleCallbacks.ToList();

        public interface IActivityLifecycleCallbacks : IJavaObject
        {
            void OnActivityCreated(Activity activity, Bundle savedInstanceState);

            void OnActivityDestroyed(Activity activity);

            void OnActivityPaused(Activity activity);

            void OnActivityResumed(Activity activity);

            void OnActivitySaveInstanceState(Activity activity, Bundle outState);

            void OnActivityStarted(Activity activity);

            void OnActivityStopped(Activity activity);
        }
    }

    public class ContextThemeWrapper : ContextWrapper
    {
        public ContextThemeWrapper()
        {
        }

        public ContextThemeWrapper(Context @base, int themeResId) : base(@base)
        {
        }

        protected ContextThemeWrapper(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public virtual void SetTheme(int resid)
        {
        }
    }

    /// <summary>An activity: its content view, its window, its fragments and its lifecycle.</summary>
    public class Activity : ContextThemeWrapper, Window.ICallback, KeyEvent.ICallback, View.IOnCreateContextMenuListener
    {
        Intent _intent;
        View _contentView;
        Window _window;
        FragmentManager _fragmentManager;
        readonly List<ActivityResultRequest> _pending = new List<ActivityResultRequest>();

        public Activity()
        {
        }

        protected Activity(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        sealed class ActivityResultRequest
        {
            public int RequestCode;
            public Result ResultCode;
            public Intent Data;
        }

        #region State

        public Intent Intent
        {
            get => _intent;
            set => _intent = value;
        }

        public Application Application { get; private set; }

        public bool IsFinishing { get; private set; }

        public bool IsDestroyed { get; private set; }

        public bool IsResumed { get; private set; }

        public bool IsStarted { get; private set; }

        /// <summary>
        /// Always false in this stub. Android gives true while the activity is being destroyed so
        /// that a configuration change can recreate it.
        /// </summary>
        public bool IsChangingConfigurations => false;

        public string Title { get; set; }

        public Java.Lang.ICharSequence TitleFormatted
        {
            get => Title == null ? null : new Java.Lang.String(Title);
            set => Title = value?.ToString();
        }

        public virtual ScreenOrientation RequestedOrientation { get; set; }

        public Window Window => _window ?? (_window = new Window(this));

        public virtual IWindowManager WindowManager => (IWindowManager)GetSystemService(WindowService);

        public virtual FragmentManager FragmentManager => _fragmentManager ?? (_fragmentManager = new FragmentManager(this));

        public virtual LayoutInflater LayoutInflater => LayoutInflater.From(this);

        public virtual MenuInflater MenuInflater => new MenuInflater(this);

        public View CurrentFocus => Window.CurrentFocus;

        public ActionBar ActionBar { get; } = new ActionBar();

        public ComponentName ComponentName => new ComponentName(this, GetType());

        public Activity Parent => null;

        public string CallingPackage => ResultTo?.PackageName;

        /// <summary>The activity that gets this one's result; null when it was not started for a result.</summary>
        public ComponentName CallingActivity => RequestCode >= 0 ? ResultTo?.ComponentName : null;

        /// <summary>
        /// A fixed task id in this stub. Android gives the id of the task that the system assigned.
        /// </summary>
        public int TaskId => 1;

        internal int RequestCode { get; private set; } = -1;

        internal Activity ResultTo { get; private set; }

        internal Result ResultCode { get; private set; } = Result.Canceled;

        internal Intent ResultData { get; private set; }

        /// <summary>The view set with SetContentView (the host example reads the screen from it).</summary>
        public View ContentView => _contentView;

        internal void Attach(Application application, Intent intent, int requestCode, Activity resultTo)
        {
            Application = application;
            AttachBaseContext(application);
            _intent = intent;
            RequestCode = requestCode;
            ResultTo = resultTo;
        }

        #endregion

        #region Lifecycle (called by ActivityThread)

        internal void PerformCreate(Bundle savedInstanceState)
        {
            OnCreate(savedInstanceState);
            foreach (var callback in Application?.LifecycleCallbacks ?? Enumerable.Empty<Application.IActivityLifecycleCallbacks>())
            {
                callback.OnActivityCreated(this, savedInstanceState);
            }
            DispatchFragments(f => f.PerformActivityCreated(savedInstanceState));
        }

        internal void PerformPostCreate(Bundle savedInstanceState) => OnPostCreate(savedInstanceState);

        internal void PerformStart()
        {
            OnStart();
            IsStarted = true;
            foreach (var callback in Application?.LifecycleCallbacks ?? Enumerable.Empty<Application.IActivityLifecycleCallbacks>())
            {
                callback.OnActivityStarted(this);
            }
            DispatchFragments(f => f.PerformStart());
        }

        internal void PerformRestart() => OnRestart();

        internal void PerformResume()
        {
            DeliverPendingResults();
            OnResume();
            IsResumed = true;
            foreach (var callback in Application?.LifecycleCallbacks ?? Enumerable.Empty<Application.IActivityLifecycleCallbacks>())
            {
                callback.OnActivityResumed(this);
            }
            DispatchFragments(f => f.PerformResume());
            OnPostResume();
            if (_optionsMenu == null)
            {
                BuildOptionsMenu();
            }
        }

        Android.Views.Menu _optionsMenu;

        /// <summary>The options menu (toolbar actions) as the activity and its fragments built it.</summary>
        public IMenu OptionsMenu => _optionsMenu;

        void BuildOptionsMenu()
        {
            var menu = new Android.Views.Menu();
            // As Android does: the activity's menu, then its fragments'; then each prepares it.
            var show = OnCreateOptionsMenu(menu) | CreateFragmentOptionsMenus(menu);
            var prepared = OnPrepareOptionsMenu(menu) | PrepareFragmentOptionsMenus(menu);
            _optionsMenu = show && prepared ? menu : new Android.Views.Menu();
        }

        /// <summary>The support library's activities add their fragments' menus here.</summary>
        protected virtual bool CreateFragmentOptionsMenus(IMenu menu) => false;

        /// <summary>The support library's activities let their fragments prepare the menu here.</summary>
        protected virtual bool PrepareFragmentOptionsMenus(IMenu menu) => false;

        /// <summary>The user picks an item of the options menu (or the home button, Android.Resource.Id.Home).</summary>
        public virtual bool SelectOptionsItem(IMenuItem item) => OnOptionsItemSelected(item);

        internal void PerformPause()
        {
            if (!IsResumed)
            {
                return;
            }
            DispatchFragments(f => f.PerformPause());
            OnPause();
            IsResumed = false;
            foreach (var callback in Application?.LifecycleCallbacks ?? Enumerable.Empty<Application.IActivityLifecycleCallbacks>())
            {
                callback.OnActivityPaused(this);
            }
        }

        internal void PerformStop()
        {
            if (!IsStarted)
            {
                return;
            }
            DispatchFragments(f => f.PerformStop());
            OnStop();
            IsStarted = false;
            foreach (var callback in Application?.LifecycleCallbacks ?? Enumerable.Empty<Application.IActivityLifecycleCallbacks>())
            {
                callback.OnActivityStopped(this);
            }
        }

        internal void PerformDestroy()
        {
            DispatchFragments(f => f.PerformDestroy());
            OnDestroy();
            IsDestroyed = true;
            foreach (var callback in Application?.LifecycleCallbacks ?? Enumerable.Empty<Application.IActivityLifecycleCallbacks>())
            {
                callback.OnActivityDestroyed(this);
            }
        }

        internal void PerformNewIntent(Intent intent)
        {
            PerformPause();
            OnNewIntent(intent);
            PerformResume();
        }

        internal void DeliverResult(int requestCode, Result resultCode, Intent data)
        {
            _pending.Add(new ActivityResultRequest { RequestCode = requestCode, ResultCode = resultCode, Data = data });
            if (IsResumed)
            {
                DeliverPendingResults();
            }
        }

        void DeliverPendingResults()
        {
            var pending = _pending.ToList();
            _pending.Clear();
            foreach (var result in pending)
            {
                OnActivityResult(result.RequestCode, result.ResultCode, result.Data);
            }
        }

        /// <summary>Other fragment managers (the support library's) join the activity's lifecycle here.</summary>
        protected internal virtual void DispatchFragments(Action<IFragmentLifecycle> action)
        {
            if (_fragmentManager != null)
            {
                foreach (var fragment in _fragmentManager.Added)
                {
                    action(fragment);
                }
            }
        }

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnPostCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnStart()
        {
        }

        protected virtual void OnRestart()
        {
        }

        protected virtual void OnResume()
        {
        }

        protected virtual void OnPostResume()
        {
        }

        protected virtual void OnPause()
        {
        }

        protected virtual void OnStop()
        {
        }

        protected virtual void OnDestroy()
        {
        }

        protected virtual void OnNewIntent(Intent intent)
        {
        }

        protected virtual void OnSaveInstanceState(Bundle outState)
        {
        }

        protected virtual void OnRestoreInstanceState(Bundle savedInstanceState)
        {
        }

        protected virtual void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
        }

        protected virtual void OnUserLeaveHint()
        {
        }

        protected virtual void OnTitleChanged(Java.Lang.ICharSequence title, Android.Graphics.Color color)
        {
        }

        public virtual void OnBackPressed()
        {
            if (_fragmentManager != null && _fragmentManager.BackStackEntryCount > 0)
            {
                _fragmentManager.PopBackStack();
                return;
            }
            Finish();
        }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
        }

        public virtual void OnConfigurationChanged(Configuration newConfig)
        {
        }

        public virtual void OnLowMemory()
        {
        }

        public virtual void OnTrimMemory([GeneratedEnum] Android.Content.TrimMemory level)
        {
        }

        public virtual void OnWindowFocusChanged(bool hasFocus)
        {
        }

        public virtual void OnUserInteraction()
        {
        }

        public virtual void OnAttachedToWindow()
        {
        }

        public virtual void OnDetachedFromWindow()
        {
        }

        public virtual void OnContentChanged()
        {
        }

        public virtual bool OnCreateOptionsMenu(IMenu menu) => true;

        /// <summary>
        /// Returns true in this stub and has no effect. Android returns whether the feature is
        /// supported, and the call must come before any content is set.
        /// </summary>
        public bool RequestWindowFeature(WindowFeatures featureId) => true;

        public virtual bool OnPrepareOptionsMenu(IMenu menu) => true;

        public virtual bool OnOptionsItemSelected(IMenuItem item) => false;

        public virtual bool OnContextItemSelected(IMenuItem item) => false;

        public virtual void OnCreateContextMenu(IContextMenu menu, View v, IContextMenuContextMenuInfo menuInfo)
        {
        }

        public virtual bool OnKeyDown([GeneratedEnum] Keycode keyCode, KeyEvent e)
        {
            if (keyCode == Keycode.Back)
            {
                OnBackPressed();
                return true;
            }
            return false;
        }

        public virtual bool OnKeyUp([GeneratedEnum] Keycode keyCode, KeyEvent e) => false;

        public virtual bool OnKeyLongPress([GeneratedEnum] Keycode keyCode, KeyEvent e) => false;

        public virtual bool OnKeyMultiple([GeneratedEnum] Keycode keyCode, int repeatCount, KeyEvent e) => false;

        public virtual bool DispatchKeyEvent(KeyEvent e)
        {
            if (e.Action == KeyEventActions.Down)
            {
                return OnKeyDown(e.KeyCode, e);
            }
            return OnKeyUp(e.KeyCode, e);
        }

        public virtual bool DispatchTouchEvent(MotionEvent ev) => OnTouchEvent(ev);

        public virtual bool OnTouchEvent(MotionEvent e) => false;

        #endregion

        #region Content

        public virtual void SetContentView(int layoutResID)
        {
            SetContentView(LayoutInflater.Inflate(layoutResID, null));
        }

        public virtual void SetContentView(View view)
        {
            _contentView = view;
            Window.SetContentView(view);
            OnContentChanged();
        }

        public virtual void SetContentView(View view, ViewGroup.LayoutParams @params)
        {
            view.LayoutParameters = @params;
            SetContentView(view);
        }

        public virtual void AddContentView(View view, ViewGroup.LayoutParams @params)
        {
            if (_contentView is ViewGroup group)
            {
                group.AddView(view, @params);
            }
            else
            {
                SetContentView(view, @params);
            }
        }

        public virtual View FindViewById(int id) => Window.FindViewById(id);

        public virtual T FindViewById<T>(int id) where T : View => Window.FindViewById<T>(id);

        public void SetTitle(int titleId) => Title = GetString(titleId);

        public void InvalidateOptionsMenu()
        {
            if (IsResumed)
            {
                BuildOptionsMenu();
            }
            else
            {
                _optionsMenu = null;
            }
        }

        /// <summary>
        /// This method and the four after it have empty bodies in this stub, so no context menu or
        /// options menu opens, the transition and the finish-on-touch-outside setting are ignored,
        /// and Android's visible effects never happen.
        /// </summary>
        public void RegisterForContextMenu(View view)
        {
        }

        public void OpenContextMenu(View view)
        {
        }

        public void CloseContextMenu()
        {
        }

        public void OpenOptionsMenu()
        {
        }

        public void OverridePendingTransition(int enterAnim, int exitAnim)
        {
        }

        public void SetFinishOnTouchOutside(bool finish)
        {
        }

        public void SetRequestedOrientation(ScreenOrientation orientation) => RequestedOrientation = orientation;

        /// <summary>Runs at once on the main thread; from another thread it is posted to the main looper, as Android does.</summary>
        public void RunOnUiThread(Action action)
        {
            if (Looper.MyLooper() == Looper.MainLooper)
            {
                action();
            }
            else
            {
                new Handler(Looper.MainLooper).Post(action);
            }
        }

        public void RunOnUiThread(Java.Lang.IRunnable action) => RunOnUiThread(action.Run);

        /// <summary>
        /// Android recreates the activity as a new instance, saving state first through
        /// OnSaveInstanceState. This stub runs the lifecycle again on the same object with an empty
        /// Bundle and never saves state.
        /// </summary>
        public void Recreate()
        {
            PerformPause();
            PerformStop();
            PerformDestroy();
            IsDestroyed = false;
            PerformCreate(new Bundle());
            PerformStart();
            PerformResume();
        }

        /// <summary>
        /// This stub ignores nonRoot and always returns true. Android returns false and does
        /// nothing when nonRoot is false and the activity is not the root of its task.
        /// </summary>
        public bool MoveTaskToBack(bool nonRoot)
        {
            ActivityThread.Current.Background();
            return true;
        }

        #endregion

        #region Starting and finishing

        public override void StartActivity(Intent intent) => ActivityThread.Current.StartActivity(this, intent, -1, null);

        public override void StartActivity(Intent intent, Bundle options) => ActivityThread.Current.StartActivity(this, intent, -1, options);

        public virtual void StartActivityForResult(Intent intent, int requestCode) => ActivityThread.Current.StartActivity(this, intent, requestCode, null);

        public virtual void StartActivityForResult(Intent intent, int requestCode, Bundle options) => ActivityThread.Current.StartActivity(this, intent, requestCode, options);

        public void StartActivityForResult(Type activityType, int requestCode) => StartActivityForResult(new Intent(this, activityType), requestCode);

        public void SetResult([GeneratedEnum] Result resultCode)
        {
            ResultCode = resultCode;
            ResultData = null;
        }

        public void SetResult([GeneratedEnum] Result resultCode, Intent data)
        {
            ResultCode = resultCode;
            ResultData = data;
        }

        public virtual void Finish()
        {
            if (IsFinishing)
            {
                return;
            }
            IsFinishing = true;
            ActivityThread.Current.Finished(this);
        }

        /// <summary>Marks the activity as finishing without ending it yet (the system ends it next).</summary>
        internal void MarkFinishing() => IsFinishing = true;

        public void FinishAffinity()
        {
            foreach (var activity in ActivityThread.Current.Activities.ToList())
            {
                activity.IsFinishing = true;
            }
            ActivityThread.Current.Finished(this);
        }

        public void FinishAndRemoveTask() => FinishAffinity();

        /// <summary>
        /// Empty in this stub. Android finishes the activity that this one started with that
        /// request code.
        /// </summary>
        public void FinishActivity(int requestCode)
        {
        }

        #endregion

        #region Permissions

        /// <summary>
        /// This stub shows no dialog. Each result comes from CheckPermission, and the callback runs
        /// synchronously inside this call. Android asks the user and calls back later.
        /// </summary>
        public void RequestPermissions(string[] permissions, int requestCode)
        {
            var results = permissions.Select(p => ActivityThread.Current.CheckPermission(p)).ToArray();
            OnRequestPermissionsResult(requestCode, permissions, results);
        }

        /// <summary>
        /// Fixed false in this stub, whatever was requested before.
        /// </summary>
        public virtual bool ShouldShowRequestPermissionRationale(string permission) => false;

        #endregion

        public override string ToString() => GetType().Name;
    }

    /// <summary>What a fragment manager hands each added fragment when its activity moves on.</summary>
    public interface IFragmentLifecycle
    {
        void PerformActivityCreated(Bundle savedInstanceState);

        void PerformStart();

        void PerformResume();

        void PerformPause();

        void PerformStop();

        void PerformDestroy();
    }

    public class ActionBar : Java.Lang.Object
    {
        public string Title { get; set; }

        public string Subtitle { get; set; }

        public bool IsShowing { get; private set; } = true;

        public void Show() => IsShowing = true;

        public void Hide() => IsShowing = false;

        public void SetDisplayHomeAsUpEnabled(bool showHomeAsUp)
        {
        }

        public void SetHomeButtonEnabled(bool enabled)
        {
        }

        public void SetDisplayShowTitleEnabled(bool showTitle)
        {
        }
    }

    public abstract class Service : ContextWrapper
    {
        protected Service()
        {
        }

        protected Service(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public Application Application => (Application)Android.App.Application.Context;

        public virtual void OnCreate()
        {
        }

        public virtual void OnDestroy()
        {
        }

        public virtual StartCommandResult OnStartCommand(Intent intent, [GeneratedEnum] StartCommandFlags flags, int startId) => StartCommandResult.Sticky;

        public abstract IBinder OnBind(Intent intent);

        public virtual bool OnUnbind(Intent intent) => false;

        int _startId;

        /// <summary>
        /// In this stub the flags are always None and no redelivery is ever signalled. The start id
        /// counts up from 1 for each start of this instance.
        /// </summary>
        internal virtual void PerformStart(Intent intent) => OnStartCommand(intent, StartCommandFlags.None, ++_startId);

        public void StopSelf() => ActivityThread.Current.StopService(new Intent(this, GetType()));

        /// <summary>
        /// This stub ignores startId and always stops. Android stops only when startId matches the
        /// most recent start.
        /// </summary>
        public void StopSelf(int startId) => StopSelf();

        /// <summary>
        /// This stub only records the notification's title and text. Nothing is added to
        /// NotificationManager.Active, and StopForeground below has an empty body.
        /// </summary>
        public void StartForeground(int id, Notification notification) => ActivityThread.Current.Record("notification", notification.Title, notification.Text);

        public void StopForeground(bool removeNotification)
        {
        }
    }

    public enum StartCommandResult
    {
        NotSticky = 2,
        Sticky = 1,
        StickyCompatibility = 0,
        RedeliverIntent = 3,
    }

    [Flags]
    public enum StartCommandFlags
    {
        None = 0,
        Redelivery = 1,
        Retry = 2,
    }

    /// <summary>Handles each started intent in turn, on a worker thread.</summary>
    public abstract class IntentService : Service
    {
        readonly object _lock = new object();

        protected IntentService()
        {
        }

        protected IntentService(string name)
        {
        }

        protected IntentService(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        protected abstract void OnHandleIntent(Intent intent);

        public override IBinder OnBind(Intent intent) => null;

        /// <summary>
        /// This stub never calls OnStartCommand. Each intent gets its own Task, serialized by the
        /// lock in whatever order the tasks take it, which may differ from the order they were
        /// started. Android queues intents in order on one worker thread.
        /// </summary>
        internal override void PerformStart(Intent intent)
        {
            System.Threading.Tasks.Task.Run(() =>
            {
                lock (_lock)
                {
                    OnHandleIntent(intent);
                }
            });
        }
    }

    /// <summary>An intent to be started later on the app's behalf.</summary>
    public sealed class PendingIntent : Java.Lang.Object
    {
        enum Kind
        {
            Activity,
            Broadcast,
            Service,
        }

        readonly Kind _kind;
        readonly Context _context;

        PendingIntent(Kind kind, Context context, int requestCode, Intent intent)
        {
            _kind = kind;
            _context = context;
            RequestCode = requestCode;
            Intent = intent;
        }

        public int RequestCode { get; }

        public Intent Intent { get; }

        /// <summary>
        /// In this stub the flags are ignored, so every call returns a new object. With NoCreate it
        /// never gives null, unlike Android, which returns null when no matching PendingIntent
        /// exists.
        /// </summary>
        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, [GeneratedEnum] PendingIntentFlags flags) => new PendingIntent(Kind.Activity, context, requestCode, intent);

        public static PendingIntent GetBroadcast(Context context, int requestCode, Intent intent, [GeneratedEnum] PendingIntentFlags flags) => new PendingIntent(Kind.Broadcast, context, requestCode, intent);

        public static PendingIntent GetService(Context context, int requestCode, Intent intent, [GeneratedEnum] PendingIntentFlags flags) => new PendingIntent(Kind.Service, context, requestCode, intent);

        /// <summary>Sends the intent with extra values filled in (as the system does for geofence events).</summary>
        public void Send(Context context, Result code, Intent fillIn)
        {
            var intent = new Intent(Intent);
            if (fillIn != null)
            {
                intent.PutExtras(fillIn);
            }
            switch (_kind)
            {
                case Kind.Activity:
                    (context ?? _context).StartActivity(intent);
                    break;
                case Kind.Broadcast:
                    (context ?? _context).SendBroadcast(intent);
                    break;
                default:
                    (context ?? _context).StartService(intent);
                    break;
            }
        }

        public void Send() => Send(null, Result.Ok, null);

        /// <summary>
        /// Empty in this stub, so a cancelled PendingIntent can still be sent.
        /// </summary>
        public void Cancel()
        {
        }
    }

    [Flags]
    public enum PendingIntentFlags
    {
        OneShot = 0x40000000,
        NoCreate = 0x20000000,
        CancelCurrent = 0x10000000,
        UpdateCurrent = 0x08000000,
        Immutable = 0x04000000,
        Mutable = 0x02000000,
    }

    public class Notification : Java.Lang.Object
    {
        public string Title { get; set; }

        public string Text { get; set; }

        public PendingIntent ContentIntent { get; set; }

        /// <summary>The notification's buttons: their titles and the intents they send.</summary>
        public IList<KeyValuePair<string, PendingIntent>> Actions { get; } = new List<KeyValuePair<string, PendingIntent>>();

        public NotificationFlags Flags { get; set; }

        public string ChannelId { get; set; }

        public class Builder : Java.Lang.Object
        {
            readonly Notification _notification = new Notification();

            public Builder(Context context)
            {
            }

            public Builder(Context context, string channelId)
            {
                _notification.ChannelId = channelId;
            }

            public Builder SetContentTitle(string title)
            {
                _notification.Title = title;
                return this;
            }

            public Builder SetContentText(string text)
            {
                _notification.Text = text;
                return this;
            }

            /// <summary>
            /// This method and the next two ignore their arguments. SetAutoCancel and SetOngoing
            /// leave Flags untouched, whereas Android sets AutoCancel or OngoingEvent.
            /// </summary>
            public Builder SetSmallIcon(int icon) => this;

            public Builder SetAutoCancel(bool autoCancel) => this;

            public Builder SetOngoing(bool ongoing) => this;

            public Builder SetContentIntent(PendingIntent intent)
            {
                _notification.ContentIntent = intent;
                return this;
            }

            /// <summary>
            /// This stub returns the same Notification on every call, so later builder calls change
            /// notifications that were already built.
            /// </summary>
            public Notification Build() => _notification;
        }
    }

    [Flags]
    public enum NotificationFlags
    {
        None = 0,
        OngoingEvent = 2,
        AutoCancel = 16,
        NoClear = 32,
        ForegroundService = 64,
        ShowLights = 1,
    }

    public enum NotificationImportance
    {
        None = 0,
        Min = 1,
        Low = 2,
        Default = 3,
        High = 4,
        Max = 5,
    }

    public class NotificationChannel : Java.Lang.Object
    {
        public NotificationChannel(string id, Java.Lang.ICharSequence name, [GeneratedEnum] NotificationImportance importance)
        {
            Id = id;
            Name = name?.ToString();
            Importance = importance;
        }

        public NotificationChannel(string id, string name, [GeneratedEnum] NotificationImportance importance)
        {
            Id = id;
            Name = name;
            Importance = importance;
        }

        public string Id { get; }

        public string Name { get; }

        public NotificationImportance Importance { get; }

        public string Description { get; set; }

        public void EnableVibration(bool vibration)
        {
        }

        public void EnableLights(bool lights) => LightsEnabled = lights;

        public bool LightsEnabled { get; private set; }

        public bool ShouldShowLights() => LightsEnabled;
    }

    /// <summary>Shows notifications: each is recorded for the host example.</summary>
    public class NotificationManager : Java.Lang.Object
    {
        readonly Dictionary<int, Notification> _active = new Dictionary<int, Notification>();

        public static NotificationManager FromContext(Context context) => (NotificationManager)context.GetSystemService(Context.NotificationService);

        public IReadOnlyDictionary<int, Notification> Active => _active;

        public void Notify(int id, Notification notification)
        {
            _active[id] = notification;
            ActivityThread.Current.Record("notification", notification.Title, notification.Text);
        }

        /// <summary>
        /// This stub ignores the tag. Android keys notifications by the tag and id pair, so the
        /// same id under two tags would be two notifications there.
        /// </summary>
        public void Notify(string tag, int id, Notification notification) => Notify(id, notification);

        public void Cancel(int id) => _active.Remove(id);

        public void CancelAll() => _active.Clear();

        /// <summary>
        /// Empty in this stub, so channels are neither stored nor checked against ChannelId.
        /// </summary>
        public void CreateNotificationChannel(NotificationChannel channel)
        {
        }
    }

    public class AlarmManager : Java.Lang.Object
    {
        public const int RtcWakeup = 0;

        public void Set(AlarmType type, long triggerAtMillis, PendingIntent operation) => Set((int)type, triggerAtMillis, operation);

        static readonly System.Collections.Generic.List<PendingIntent> _scheduled = new System.Collections.Generic.List<PendingIntent>();

        /// <summary>The alarms set that have not gone off: the system keeps them when the app's process ends.</summary>
        public static System.Collections.Generic.IReadOnlyList<PendingIntent> Scheduled
        {
            get
            {
                lock (_scheduled)
                {
                    return _scheduled.ToArray();
                }
            }
        }

        /// <summary>
        /// This stub ignores the type and always treats triggerAtMillis as wall-clock time, even
        /// for the ElapsedRealtime types, which Android measures from boot. For example, a trigger
        /// 5000 ms after CurrentTimeMillis fires after about 5 s, and a past time fires at once.
        /// </summary>
        public void Set(int type, long triggerAtMillis, PendingIntent operation)
        {
            var delay = Math.Max(0, triggerAtMillis - Java.Lang.JavaSystem.CurrentTimeMillis());
            lock (_scheduled)
            {
                _scheduled.Add(operation);
            }
            System.Threading.Tasks.Task.Delay(TimeSpan.FromMilliseconds(delay)).ContinueWith(_ =>
            {
                lock (_scheduled)
                {
                    _scheduled.Remove(operation);
                }
                operation.Send();
            });
        }

        /// <summary>
        /// Empty in this stub, so an alarm still fires after Cancel. Android removes the matching
        /// alarms.
        /// </summary>
        public void Cancel(PendingIntent operation)
        {
        }
    }

    public enum AlarmType
    {
        RtcWakeup = 0,
        Rtc = 1,
        ElapsedRealtimeWakeup = 2,
        ElapsedRealtime = 3
    }

    public enum Importance
    {
        Foreground = 100,
        ForegroundService = 125,
        Visible = 200,
        Perceptible = 230,
        Service = 300,
        TopSleeping = 325,
        CantSaveState = 350,
        Cached = 400,
        Background = 400,
        Empty = 500,
        Gone = 1000,
    }

    public class ActivityManager : Java.Lang.Object
    {
        public class RunningAppProcessInfo : Java.Lang.Object
        {
            public Importance Importance { get; set; } = Importance.Cached;

            public string ProcessName { get; set; }

            public int Pid { get; set; }
        }

        /// <summary>A task: its top activity (the host's activity stack is the app's one task).</summary>
        public class RunningTaskInfo : Java.Lang.Object
        {
            public Android.Content.ComponentName TopActivity { get; set; }
        }

        public class RecentTaskInfo : RunningTaskInfo
        {
        }

        public class AppTask : Java.Lang.Object
        {
            public RecentTaskInfo TaskInfo { get; set; }
        }

        private static Android.Content.ComponentName TopComponent()
        {
            var top = ActivityThread.Current.TopActivity;
            return top == null ? null : new Android.Content.ComponentName(ActivityThread.Current.PackageName, top.GetType().FullName);
        }

        /// <summary>
        /// This stub ignores maxNum and always returns exactly one entry. TopActivity is null when
        /// no activity is on the stack.
        /// </summary>
        public System.Collections.Generic.IList<RunningTaskInfo> GetRunningTasks(int maxNum)
        {
            return new System.Collections.Generic.List<RunningTaskInfo> { new RunningTaskInfo { TopActivity = TopComponent() } };
        }

        public System.Collections.Generic.IList<AppTask> AppTasks => new System.Collections.Generic.List<AppTask> { new AppTask { TaskInfo = new RecentTaskInfo { TopActivity = TopComponent() } } };

        /// <summary>Foreground while one of the app's activities is resumed, else cached.</summary>
        public static void GetMyMemoryState(RunningAppProcessInfo outState)
        {
            var top = ActivityThread.Current.TopActivity;
            // This stub only ever gives Foreground or Cached, never the other Importance levels.
            outState.Importance = top != null && top.IsResumed ? Importance.Foreground : Importance.Cached;
            outState.ProcessName = ActivityThread.Current.PackageName;
            outState.Pid = System.Environment.ProcessId;
        }

        public class MemoryInfo : Java.Lang.Object
        {
            public long AvailMem { get; set; } = 512L * 1024 * 1024;

            public long TotalMem { get; set; } = 2048L * 1024 * 1024;

            public bool LowMemory { get; set; }
        }

        /// <summary>
        /// Empty in this stub, so outInfo keeps its defaults (512 MB available, 2048 MB total,
        /// LowMemory false) instead of the device's figures.
        /// </summary>
        public void GetMemoryInfo(MemoryInfo outInfo)
        {
        }
    }

    public class KeyguardManager : Java.Lang.Object
    {
        /// <summary>
        /// Fixed false in this stub, so the device never appears locked.
        /// </summary>
        public bool IsKeyguardLocked => false;
    }
}
