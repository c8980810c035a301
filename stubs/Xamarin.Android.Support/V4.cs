// Stand-in for the Android support library v4 (Xamarin.Android.Support.v4 and its parts) written for
// this project: support fragments with their lifecycle and back stack, compat helpers, the drawer,
// the view pager and the file provider.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Android.Support.V4.App
{
    using View = Android.Views.View;

    /// <summary>A support fragment: its host activity drives its lifecycle through its fragment manager.</summary>
    public partial class Fragment : Java.Lang.Object, IFragmentLifecycle, View.IOnCreateContextMenuListener
    {
        FragmentManager _childFragmentManager;

        public Fragment()
        {
        }

        protected Fragment(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public FragmentActivity Activity => Host as FragmentActivity;

        internal Android.App.Activity Host { get; set; }

        public Context Context => Host;

        public Bundle Arguments { get; set; }

        public View View { get; private set; }

        public string Tag { get; internal set; }

        public int Id { get; internal set; }

        public Fragment ParentFragment { get; internal set; }

        public Fragment TargetFragment { get; private set; }

        public int TargetRequestCode { get; private set; }

        public bool IsAdded => Host != null && !IsRemoving;

        public bool IsVisible => IsAdded && !IsHidden && View != null;

        public bool IsHidden { get; internal set; }

        public bool IsResumed { get; private set; }

        public bool IsDetached => Host == null;

        public bool IsRemoving { get; internal set; }

        /// <summary>
        /// Always false in this stub, while the support library returns true once the host has
        /// saved its state.
        /// </summary>
        public bool IsStateSaved => false;

        public bool RetainInstance { get; set; }

        public bool HasOptionsMenu { get; set; }

        public bool UserVisibleHint { get; set; } = true;

        internal bool Started { get; private set; }

        public FragmentManager FragmentManager { get; internal set; }

        public FragmentManager ChildFragmentManager => _childFragmentManager ?? (_childFragmentManager = new FragmentManager(Host, this));

        public Android.Content.Res.Resources Resources => Host?.Resources ?? ActivityThread.Current.Resources;

        public LayoutInflater LayoutInflater => LayoutInflater.From(Host);

        public string GetString(int resId) => Resources.GetString(resId);

        public string GetString(int resId, params Java.Lang.Object[] formatArgs) => Resources.GetString(resId, formatArgs);

        public FragmentActivity RequireActivity() => Activity ?? throw new Java.Lang.IllegalStateException("Fragment " + this + " not attached to an activity.");

        public Context RequireContext() => Context ?? throw new Java.Lang.IllegalStateException("Fragment " + this + " not attached to a context.");

        public FragmentManager RequireFragmentManager() => FragmentManager ?? throw new Java.Lang.IllegalStateException("Fragment " + this + " not associated with a fragment manager.");

        public void SetHasOptionsMenu(bool hasMenu) => HasOptionsMenu = hasMenu;

        public void SetTargetFragment(Fragment fragment, int requestCode)
        {
            TargetFragment = fragment;
            TargetRequestCode = requestCode;
        }

        /// <summary>
        /// Does nothing in this stub; in the support library it decides whether this fragment's
        /// menu items are shown.
        /// </summary>
        public void SetMenuVisibility(bool menuVisible)
        {
        }

        public void StartActivity(Intent intent) => Host.StartActivity(intent);

        public void StartActivityForResult(Intent intent, int requestCode)
        {
            if (Host is FragmentActivity activity)
            {
                activity.StartActivityFromFragment(this, intent, requestCode);
                return;
            }
            Host.StartActivityForResult(intent, requestCode);
        }

        /// <summary>
        /// Asks the user nothing here: the current grant of each permission is read and
        /// OnRequestPermissionsResult is called at once, before this method returns, where Android
        /// shows a system prompt and reports later.
        /// </summary>
        public void RequestPermissions(string[] permissions, int requestCode)
        {
            var results = permissions.Select(p => ActivityThread.Current.CheckPermission(p)).ToArray();
            OnRequestPermissionsResult(requestCode, permissions, results);
        }

        /// <summary>
        /// Always false in this stub, unlike Android, which can return true after the user has
        /// denied the permission once.
        /// </summary>
        public bool ShouldShowRequestPermissionRationale(string permission) => false;

        #region Lifecycle

        public virtual void OnAttach(Context context)
        {
        }

        public virtual void OnAttach(Android.App.Activity activity)
        {
        }

        public virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;

        public virtual void OnViewCreated(View view, Bundle savedInstanceState)
        {
        }

        public virtual void OnActivityCreated(Bundle savedInstanceState)
        {
        }

        public virtual void OnViewStateRestored(Bundle savedInstanceState)
        {
        }

        public virtual void OnStart()
        {
        }

        public virtual void OnResume()
        {
        }

        public virtual void OnPause()
        {
        }

        public virtual void OnStop()
        {
        }

        public virtual void OnDestroyView()
        {
        }

        public virtual void OnDestroy()
        {
        }

        public virtual void OnDetach()
        {
        }

        public virtual void OnSaveInstanceState(Bundle outState)
        {
        }

        public virtual void OnHiddenChanged(bool hidden)
        {
        }

        public virtual void OnLowMemory()
        {
        }

        public virtual void OnConfigurationChanged(Android.Content.Res.Configuration newConfig)
        {
        }

        public virtual void OnActivityResult(int requestCode, int resultCode, Intent data)
        {
        }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
        }

        public virtual void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
        }

        public virtual void OnPrepareOptionsMenu(IMenu menu)
        {
        }

        public virtual bool OnOptionsItemSelected(IMenuItem item) => false;

        public virtual bool OnContextItemSelected(IMenuItem item) => false;

        public virtual void OnCreateContextMenu(IContextMenu menu, View v, IContextMenuContextMenuInfo menuInfo)
        {
        }

        public virtual void OnInflate(Context context, IAttributeSet attrs, Bundle savedInstanceState)
        {
        }

        /// <summary>
        /// Empty here, while the support library sets this fragment as the view's context menu
        /// listener.
        /// </summary>
        public void RegisterForContextMenu(View view)
        {
        }

        internal void PerformAttach(Android.App.Activity host, FragmentManager manager)
        {
            Host = host;
            FragmentManager = manager;
            IsRemoving = false;
            OnAttach(host);
            OnAttach((Context)host);
            OnCreate(null);
        }

        internal void PerformCreateView(ViewGroup container)
        {
            // The fragment's inflater makes the fragments its layout names as child fragments.
            var inflater = LayoutInflater.From(Host);
            inflater.Factory2 = new FragmentTagFactory(ChildFragmentManager);
            View = OnCreateView(inflater, container, null);
            if (View != null)
            {
                if (container != null && View.Parent == null)
                {
                    container.AddView(View);
                }
                OnViewCreated(View, null);
            }
        }

        internal void CatchUp()
        {
            if (Host.IsStarted || Host.IsResumed)
            {
                OnActivityCreated(null);
                OnViewStateRestored(null);
                StartNow();
            }
            if (Host.IsResumed)
            {
                ResumeNow();
            }
        }

        void StartNow()
        {
            if (!Started)
            {
                OnStart();
                Started = true;
                _childFragmentManager?.Dispatch(f => f.StartNow());
            }
        }

        void ResumeNow()
        {
            if (!IsResumed)
            {
                OnResume();
                IsResumed = true;
                _childFragmentManager?.Dispatch(f => f.ResumeNow());
                if (HasOptionsMenu)
                {
                    // A fragment with a menu that comes to the screen makes the host build its menu again.
                    Activity?.InvalidateOptionsMenu();
                }
            }
        }

        void PauseNow()
        {
            if (IsResumed)
            {
                _childFragmentManager?.Dispatch(f => f.PauseNow());
                OnPause();
                IsResumed = false;
            }
        }

        void StopNow()
        {
            if (Started)
            {
                _childFragmentManager?.Dispatch(f => f.StopNow());
                OnStop();
                Started = false;
            }
        }

        internal void PerformRemove(ViewGroup container)
        {
            IsRemoving = true;
            PauseNow();
            StopNow();
            _childFragmentManager?.RemoveAll();
            if (View != null)
            {
                (View.Parent as ViewGroup ?? container)?.RemoveView(View);
                OnDestroyView();
                View = null;
            }
            OnDestroy();
            OnDetach();
            Host = null;
        }

        void IFragmentLifecycle.PerformActivityCreated(Bundle savedInstanceState)
        {
            OnActivityCreated(savedInstanceState);
            _childFragmentManager?.Dispatch(f => ((IFragmentLifecycle)f).PerformActivityCreated(savedInstanceState));
        }

        void IFragmentLifecycle.PerformStart() => StartNow();

        void IFragmentLifecycle.PerformResume() => ResumeNow();

        void IFragmentLifecycle.PerformPause() => PauseNow();

        void IFragmentLifecycle.PerformStop() => StopNow();

        void IFragmentLifecycle.PerformDestroy()
        {
            _childFragmentManager?.Dispatch(f => ((IFragmentLifecycle)f).PerformDestroy());
            if (View != null)
            {
                OnDestroyView();
            }
            OnDestroy();
            OnDetach();
        }

        #endregion

        public static Fragment Instantiate(Context context, string fname) => Instantiate(context, fname, null);

        public static Fragment Instantiate(Context context, string fname, Bundle args)
        {
            // A name that matches no loaded .NET type gives a null type, so
            // Activator.CreateInstance throws ArgumentNullException, where the support library
            // throws Fragment.InstantiationException.
            var type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(fname, false)).FirstOrDefault(t => t != null);
            var fragment = (Fragment)Activator.CreateInstance(type);
            fragment.Arguments = args;
            return fragment;
        }

        public override string ToString() => GetType().Name + "{" + Tag + "}";
    }

    public class DialogFragment : Fragment, IDialogInterfaceOnCancelListener, IDialogInterfaceOnDismissListener
    {
        public const int StyleNormal = 0;
        public const int StyleNoTitle = 1;

        public DialogFragment()
        {
        }

        protected DialogFragment(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public Dialog Dialog { get; private set; }

        public bool Cancelable { get; set; } = true;

        public bool ShowsDialog { get; set; } = true;

        public int Theme { get; private set; }

        /// <summary>
        /// The style argument is ignored here; only the theme is kept, and OnCreateDialog does not
        /// pass it to the Dialog.
        /// </summary>
        public void SetStyle(int style, int theme) => Theme = theme;

        public virtual Dialog OnCreateDialog(Bundle savedInstanceState) => new Dialog(Activity);

        public virtual void Show(FragmentManager manager, string tag)
        {
            manager.BeginTransaction().Add(this, tag).Commit();
        }

        public virtual int Show(FragmentTransaction transaction, string tag)
        {
            transaction.Add(this, tag);
            return transaction.Commit();
        }

        public void ShowNow(FragmentManager manager, string tag) => Show(manager, tag);

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);
        }

        internal void CreateDialog()
        {
            if (!ShowsDialog || Dialog != null)
            {
                return;
            }
            Dialog = OnCreateDialog(null);
            Dialog.SetCancelable(Cancelable);
            if (View != null && Dialog.ContentView == null)
            {
                Dialog.SetContentView(View);
            }
            Dialog.SetOnCancelListener(this);
            Dialog.SetOnDismissListener(this);
        }

        public override void OnStart()
        {
            base.OnStart();
            CreateDialog();
            if (Dialog != null && !Dialog.IsShowing)
            {
                Dialog.Show();
            }
        }

        public override void OnStop()
        {
            base.OnStop();
            Dialog?.Hide();
        }

        public virtual void OnCancel(IDialogInterface dialog)
        {
        }

        bool _dismissing;

        public virtual void OnDismiss(IDialogInterface dialog)
        {
            if (!_dismissing)
            {
                Dismiss();
            }
        }

        public virtual void Dismiss()
        {
            if (_dismissing)
            {
                return;
            }
            _dismissing = true;
            try
            {
                if (Dialog != null && Dialog.IsShowing)
                {
                    Dialog.Dismiss();
                }
                if (FragmentManager != null && IsAdded)
                {
                    FragmentManager.BeginTransaction().Remove(this).Commit();
                }
                Dialog = null;
            }
            finally
            {
                _dismissing = false;
            }
        }

        public void DismissAllowingStateLoss() => Dismiss();
    }

    /// <summary>An activity that hosts support fragments.</summary>
    public class FragmentActivity : Android.App.Activity
    {
        FragmentManager _supportFragmentManager;

        public FragmentActivity()
        {
        }

        protected FragmentActivity(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public virtual FragmentManager SupportFragmentManager => _supportFragmentManager ?? (_supportFragmentManager = new FragmentManager(this, null));

        readonly List<Fragment> _resultFragments = new List<Fragment>();

        /// <summary>
        /// A fragment's request for a result: the result goes back to that fragment (the request
        /// code carries which one in its upper bits, as on Android).
        /// </summary>
        public void StartActivityFromFragment(Fragment fragment, Intent intent, int requestCode)
        {
            // A request code above 0xffff loses its upper bits here without an error, whereas the
            // support library throws IllegalArgumentException for it.
            if (requestCode < 0)
            {
                StartActivityForResult(intent, requestCode);
                return;
            }
            _resultFragments.Add(fragment);
            StartActivityForResult(intent, (_resultFragments.Count << 16) + (requestCode & 0xffff));
        }

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            var index = (requestCode >> 16) - 1;
            if (index >= 0 && index < _resultFragments.Count)
            {
                _resultFragments[index].OnActivityResult(requestCode & 0xffff, (int)resultCode, data);
                return;
            }
            base.OnActivityResult(requestCode, resultCode, data);
        }

        /// <summary>The activity's inflater also makes the fragments its layouts name with &lt;fragment&gt;.</summary>
        public override LayoutInflater LayoutInflater
        {
            get
            {
                var inflater = base.LayoutInflater;
                inflater.Factory2 = new FragmentTagFactory(SupportFragmentManager);
                return inflater;
            }
        }

        protected override void DispatchFragments(Action<IFragmentLifecycle> action)
        {
            base.DispatchFragments(action);
            _supportFragmentManager?.Dispatch(f => action(f));
        }

        public override void OnBackPressed()
        {
            if (_supportFragmentManager != null && _supportFragmentManager.BackStackEntryCount > 0)
            {
                _supportFragmentManager.PopBackStack();
                return;
            }
            base.OnBackPressed();
        }

        public virtual void OnAttachFragment(Fragment fragment)
        {
        }

        protected override bool CreateFragmentOptionsMenus(IMenu menu)
        {
            var show = false;
            foreach (var f in MenuFragments(_supportFragmentManager))
            {
                f.OnCreateOptionsMenu(menu, new MenuInflater(this));
                show = true;
            }
            return show;
        }

        protected override bool PrepareFragmentOptionsMenus(IMenu menu)
        {
            var show = false;
            foreach (var f in MenuFragments(_supportFragmentManager))
            {
                f.OnPrepareOptionsMenu(menu);
                show = true;
            }
            return show;
        }

        public override bool SelectOptionsItem(IMenuItem item)
        {
            return OnOptionsItemSelected(item) || MenuFragments(_supportFragmentManager).Any(f => f.OnOptionsItemSelected(item));
        }

        /// <summary>
        /// The shown fragments with a menu, each followed by its children's, as Android dispatches
        /// menu calls.
        /// </summary>
        static IEnumerable<Fragment> MenuFragments(FragmentManager manager)
        {
            var fragments = new List<Fragment>();
            manager?.Dispatch(fragments.Add);
            foreach (var f in fragments.Where(f => !f.IsHidden))
            {
                if (f.HasOptionsMenu)
                {
                    yield return f;
                }
                foreach (var child in MenuFragments(f.ChildFragmentManagerIfAny))
                {
                    yield return child;
                }
            }
        }

        public void SupportInvalidateOptionsMenu() => InvalidateOptionsMenu();

        public void SupportFinishAfterTransition() => Finish();

        public Android.Support.V4.App.LoaderManager SupportLoaderManager { get; } = new Android.Support.V4.App.LoaderManager();
    }

    public class LoaderManager : Java.Lang.Object
    {
    }

    /// <summary>Keeps the support fragments of an activity (or of a parent fragment) and their back stack.</summary>
    /// <summary>
    /// A layout's &lt;fragment android:name="..." android:id="..."/&gt;: the fragment class (its .NET name,
    /// or the Java name whose last part is the class name) is made and added to the fragment manager
    /// under the tag's id, and its view takes the tag's place, as FragmentActivity's factory does.
    /// </summary>
    internal sealed class FragmentTagFactory : Java.Lang.Object, LayoutInflater.IFactory2
    {
        readonly FragmentManager _manager;

        public FragmentTagFactory(FragmentManager manager)
        {
            _manager = manager;
        }

        public View OnCreateView(string name, Context context, IAttributeSet attrs) => OnCreateView(null, name, context, attrs);

        public View OnCreateView(View parent, string name, Context context, IAttributeSet attrs)
        {
            if (name != "fragment")
            {
                return null;
            }
            var className = attrs.GetAttributeValue(AttributeSet.AndroidNamespace, "name") ?? attrs.GetAttributeValue(null, "class");
            var simpleName = className?.Substring(className.LastIndexOf('.') + 1);
            var type = AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic).SelectMany(a =>
                {
                    try
                    {
                        return a.GetTypes();
                    }
                    catch (System.Reflection.ReflectionTypeLoadException e)
                    {
                        return e.Types.Where(t => t != null).ToArray();
                    }
                })
                .Where(t => typeof(Fragment).IsAssignableFrom(t) && !t.IsAbstract)
                .OrderBy(t => string.Equals(t.FullName, className, StringComparison.OrdinalIgnoreCase) ? 0 : 1)
                .FirstOrDefault(t => string.Equals(t.FullName, className, StringComparison.OrdinalIgnoreCase) || t.Name == simpleName)
                       ?? throw new InflateException($"Binary XML: error inflating class fragment {className}");
            var id = attrs.GetAttributeResourceValue(AttributeSet.AndroidNamespace, "id", 0);
            var fragment = (Fragment)Activator.CreateInstance(type);
            _manager.BeginTransaction().Add(id, fragment, attrs.GetAttributeValue(AttributeSet.AndroidNamespace, "tag")).Commit();
            return fragment.View ?? new FrameLayout(context);
        }
    }

    public class FragmentManager : Java.Lang.Object
    {
        readonly Android.App.Activity _host;
        readonly Fragment _parent;
        readonly List<Fragment> _added = new List<Fragment>();
        readonly List<BackStackRecord> _backStack = new List<BackStackRecord>();
        readonly List<IOnBackStackChangedListener> _backStackListeners = new List<IOnBackStackChangedListener>();

        public const int PopBackStackInclusive = 1;

        internal FragmentManager(Android.App.Activity host, Fragment parent)
        {
            _host = host;
            _parent = parent;
        }

        public IList<Fragment> Fragments => _added.ToList();

        public int BackStackEntryCount => _backStack.Count;

        public bool IsDestroyed => _host?.IsDestroyed ?? true;

        /// <summary>
        /// Always false in this stub, as on a manager whose host has not saved its state.
        /// </summary>
        public bool IsStateSaved => false;

        public Fragment PrimaryNavigationFragment { get; internal set; }

        public FragmentTransaction BeginTransaction() => new FragmentTransaction(this);

        public Fragment FindFragmentByTag(string tag) => _added.LastOrDefault(f => f.Tag == tag) ?? _added.Select(f => f.ChildFragmentManagerIfAny?.FindFragmentByTag(tag)).FirstOrDefault(f => f != null);

        public Fragment FindFragmentById(int id) => _added.LastOrDefault(f => f.Id == id);

        /// <summary>
        /// Commits run at once in this stub, so nothing is ever pending and this returns false,
        /// where the support library runs queued transactions and returns true if it ran any.
        /// </summary>
        public bool ExecutePendingTransactions() => false;

        public IBackStackEntry GetBackStackEntryAt(int index) => _backStack[index];

        public void AddOnBackStackChangedListener(IOnBackStackChangedListener listener) => _backStackListeners.Add(listener);

        public void RemoveOnBackStackChangedListener(IOnBackStackChangedListener listener) => _backStackListeners.Remove(listener);

        public event EventHandler BackStackChanged;

        /// <summary>
        /// Pops at once here, while the support library only schedules the pop and runs it later on
        /// the main thread.
        /// </summary>
        public void PopBackStack()
        {
            if (_backStack.Count == 0)
            {
                return;
            }
            var record = _backStack[_backStack.Count - 1];
            _backStack.RemoveAt(_backStack.Count - 1);
            foreach (var undo in Enumerable.Reverse(record.Undo))
            {
                undo();
            }
            RaiseBackStackChanged();
        }

        public bool PopBackStackImmediate()
        {
            var had = _backStack.Count > 0;
            PopBackStack();
            return had;
        }

        public void PopBackStack(string name, int flags)
        {
            var index = name == null ? -1 : _backStack.FindLastIndex(r => r.Name == name);
            if (name != null && index < 0)
            {
                return;
            }
            var keep = name == null ? ((flags & PopBackStackInclusive) != 0 ? 0 : _backStack.Count - 1) : ((flags & PopBackStackInclusive) != 0 ? index : index + 1);
            while (_backStack.Count > keep)
            {
                PopBackStack();
            }
        }

        public bool PopBackStackImmediate(string name, int flags)
        {
            var before = _backStack.Count;
            PopBackStack(name, flags);
            return _backStack.Count != before;
        }

        public void PopBackStack(int id, int flags)
        {
            // A negative id is looked up like any other and is skipped if not found, where the
            // support library throws IllegalArgumentException for it.
            var index = _backStack.FindIndex(r => r.Id == id);
            if (index < 0)
            {
                return;
            }
            var keep = (flags & PopBackStackInclusive) != 0 ? index : index + 1;
            while (_backStack.Count > keep)
            {
                PopBackStack();
            }
        }

        /// <summary>
        /// The returned state is empty: nothing of the fragment is captured, unlike the support
        /// library.
        /// </summary>
        public Fragment.SavedState SaveFragmentInstanceState(Fragment fragment) => new Fragment.SavedState();

        void RaiseBackStackChanged()
        {
            foreach (var listener in _backStackListeners.ToList())
            {
                listener.OnBackStackChanged();
            }
            BackStackChanged?.Invoke(this, EventArgs.Empty);
        }

        internal void Dispatch(Action<Fragment> action)
        {
            foreach (var fragment in _added.ToList())
            {
                if (!fragment.IsRemoving)
                {
                    action(fragment);
                }
            }
        }

        internal void RemoveAll()
        {
            foreach (var fragment in _added.ToList())
            {
                Remove(fragment, null);
            }
        }

        ViewGroup Container(int id)
        {
            if (id == 0 || id == View.NoId)
            {
                return null;
            }
            // A layout's <fragment> has the id of its own view, which need not be a container.
            return (_parent?.View?.FindViewById<View>(id) ?? _host?.FindViewById<View>(id)) as ViewGroup;
        }

        internal void Add(int containerId, Fragment fragment, string tag, List<Action> undo)
        {
            fragment.Tag = tag ?? fragment.Tag;
            fragment.Id = containerId;
            fragment.ParentFragment = _parent;
            _added.Add(fragment);
            fragment.PerformAttach(_host, this);
            (_host as FragmentActivity)?.OnAttachFragment(fragment);
            fragment.PerformCreateView(Container(containerId));
            (fragment as DialogFragment)?.CreateDialog();
            fragment.CatchUp();
            undo?.Add(() => Remove(fragment, null));
        }

        internal void Remove(Fragment fragment, List<Action> undo)
        {
            if (_added.Remove(fragment))
            {
                var id = fragment.Id;
                var tag = fragment.Tag;
                fragment.PerformRemove(Container(id));
                undo?.Add(() => Add(id, fragment, tag, null));
            }
        }

        internal void Replace(int containerId, Fragment fragment, string tag, List<Action> undo)
        {
            foreach (var old in _added.Where(f => f.Id == containerId).ToList())
            {
                Remove(old, undo);
            }
            Add(containerId, fragment, tag, undo);
        }

        internal void SetHidden(Fragment fragment, bool hidden, List<Action> undo)
        {
            if (fragment.IsHidden == hidden)
            {
                return;
            }
            fragment.IsHidden = hidden;
            if (fragment.View != null)
            {
                fragment.View.Visibility = hidden ? ViewStates.Gone : ViewStates.Visible;
            }
            fragment.OnHiddenChanged(hidden);
            undo?.Add(() => SetHidden(fragment, !hidden, null));
        }

        internal int Push(string name, List<Action> undo)
        {
            var record = new BackStackRecord(_backStack.Count, name, undo);
            _backStack.Add(record);
            RaiseBackStackChanged();
            return record.Id;
        }

        sealed class BackStackRecord : Java.Lang.Object, IBackStackEntry
        {
            public BackStackRecord(int id, string name, List<Action> undo)
            {
                Id = id;
                Name = name;
                Undo = undo;
            }

            public int Id { get; }

            public string Name { get; }

            public List<Action> Undo { get; }
        }

        public interface IBackStackEntry : IJavaObject
        {
            int Id { get; }

            string Name { get; }
        }

        public interface IOnBackStackChangedListener : IJavaObject
        {
            void OnBackStackChanged();
        }
    }

    public partial class Fragment
    {
        internal FragmentManager ChildFragmentManagerIfAny => _childFragmentManager;

        public class SavedState : Java.Lang.Object
        {
        }
    }

    public class FragmentTransaction : Java.Lang.Object
    {
        public const int TransitFragmentOpen = 4097;
        public const int TransitFragmentClose = 8194;
        public const int TransitFragmentFade = 4099;

        readonly FragmentManager _manager;
        readonly List<Action<List<Action>>> _operations = new List<Action<List<Action>>>();
        bool _addToBackStack;
        string _name;
        bool _committed;

        internal FragmentTransaction(FragmentManager manager)
        {
            _manager = manager;
        }

        FragmentTransaction Op(Action<List<Action>> operation)
        {
            _operations.Add(operation);
            return this;
        }

        public FragmentTransaction Add(int containerViewId, Fragment fragment) => Op(u => _manager.Add(containerViewId, fragment, null, u));

        public FragmentTransaction Add(int containerViewId, Fragment fragment, string tag) => Op(u => _manager.Add(containerViewId, fragment, tag, u));

        public FragmentTransaction Add(Fragment fragment, string tag) => Op(u => _manager.Add(0, fragment, tag, u));

        public FragmentTransaction Replace(int containerViewId, Fragment fragment) => Op(u => _manager.Replace(containerViewId, fragment, null, u));

        public FragmentTransaction Replace(int containerViewId, Fragment fragment, string tag) => Op(u => _manager.Replace(containerViewId, fragment, tag, u));

        public FragmentTransaction Remove(Fragment fragment) => Op(u => _manager.Remove(fragment, u));

        public FragmentTransaction Hide(Fragment fragment) => Op(u => _manager.SetHidden(fragment, true, u));

        public FragmentTransaction Show(Fragment fragment) => Op(u => _manager.SetHidden(fragment, false, u));

        /// <summary>
        /// Detach and Attach only hide and show here, so the view is kept; the support library
        /// destroys the fragment's view on detach and creates it anew on attach.
        /// </summary>
        public FragmentTransaction Detach(Fragment fragment) => Op(u => _manager.SetHidden(fragment, true, u));

        public FragmentTransaction Attach(Fragment fragment) => Op(u => _manager.SetHidden(fragment, false, u));

        public FragmentTransaction SetPrimaryNavigationFragment(Fragment fragment) => Op(u => _manager.PrimaryNavigationFragment = fragment);

        public FragmentTransaction AddToBackStack(string name)
        {
            _addToBackStack = true;
            _name = name;
            return this;
        }

        public FragmentTransaction DisallowAddToBackStack()
        {
            _addToBackStack = false;
            return this;
        }

        public bool IsEmpty => _operations.Count == 0;

        /// <summary>
        /// Animations, transitions, reordering and shared elements are ignored in this stub.
        /// </summary>
        public FragmentTransaction SetCustomAnimations(int enter, int exit) => this;

        public FragmentTransaction SetCustomAnimations(int enter, int exit, int popEnter, int popExit) => this;

        public FragmentTransaction SetTransition(int transit) => this;

        public FragmentTransaction SetReorderingAllowed(bool reorderingAllowed) => this;

        public FragmentTransaction AddSharedElement(View sharedElement, string name) => this;

        /// <summary>
        /// The operations run at once inside Commit here, while the support library queues the
        /// transaction for the main thread.
        /// </summary>
        public int Commit()
        {
            if (_committed)
            {
                throw new Java.Lang.IllegalStateException("commit already called");
            }
            _committed = true;
            var undo = new List<Action>();
            foreach (var operation in _operations)
            {
                operation(undo);
            }
            return _addToBackStack ? _manager.Push(_name, undo) : -1;
        }

        public int CommitAllowingStateLoss() => Commit();

        /// <summary>
        /// Runs like Commit even when AddToBackStack was called, where the support library's
        /// CommitNow throws IllegalStateException for such a transaction.
        /// </summary>
        public void CommitNow() => Commit();

        public void CommitNowAllowingStateLoss() => Commit();
    }

    public static class ActivityCompat
    {
        public interface IOnRequestPermissionsResultCallback : IJavaObject
        {
            void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults);
        }

        public static void RequestPermissions(Android.App.Activity activity, string[] permissions, int requestCode) => activity.RequestPermissions(permissions, requestCode);

        public static bool ShouldShowRequestPermissionRationale(Android.App.Activity activity, string permission) => activity.ShouldShowRequestPermissionRationale(permission);

        public static Permission CheckSelfPermission(Context context, string permission) => context.CheckSelfPermission(permission);

        public static void FinishAffinity(Android.App.Activity activity) => activity.FinishAffinity();

        public static void StartActivityForResult(Android.App.Activity activity, Intent intent, int requestCode, Bundle options) => activity.StartActivityForResult(intent, requestCode, options);
    }

    public class NotificationCompat
    {
        public const int PriorityDefault = 0;
        public const int PriorityHigh = 1;
        public const int PriorityMax = 2;
        public const int PriorityLow = -1;
        public const int DefaultAll = -1;
        public const int DefaultSound = 1;
        public const int DefaultVibrate = 2;
        public const string CategoryMessage = "msg";
        public const string CategoryService = "service";

        /// <summary>A button of a notification.</summary>
        public class Action : Java.Lang.Object
        {
            public Action(int icon, string title, PendingIntent intent)
            {
                Icon = icon;
                Title = title;
                ActionIntent = intent;
            }

            public int Icon { get; }

            public string Title { get; }

            public PendingIntent ActionIntent { get; }
        }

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

            public Builder SetContentTitle(Java.Lang.ICharSequence title) => SetContentTitle(title?.ToString());

            public Builder SetContentText(string text)
            {
                _notification.Text = text;
                return this;
            }

            public Builder SetContentText(Java.Lang.ICharSequence text) => SetContentText(text?.ToString());

            /// <summary>
            /// This setter and the other setters below that return this at once ignore their
            /// argument, so these fields never reach the Notification.
            /// </summary>
            public Builder SetSubText(string text) => this;

            public Builder SetTicker(string text) => this;

            public Builder SetSmallIcon(int icon) => this;

            public Builder SetLargeIcon(Bitmap icon) => this;

            public Builder SetBadgeIconType(int icon) => this;

            public Builder SetColor(int argb) => this;

            public Builder SetAutoCancel(bool autoCancel)
            {
                if (autoCancel)
                {
                    _notification.Flags |= NotificationFlags.AutoCancel;
                }
                return this;
            }

            public Builder SetOngoing(bool ongoing)
            {
                if (ongoing)
                {
                    _notification.Flags |= NotificationFlags.OngoingEvent;
                }
                return this;
            }

            public Builder SetOnlyAlertOnce(bool onlyAlertOnce) => this;

            public Builder SetPriority(int pri) => this;

            public Builder SetCategory(string category) => this;

            public Builder SetDefaults(int defaults) => this;

            public Builder SetSound(Android.Net.Uri sound) => this;

            public Builder SetVibrate(long[] pattern) => this;

            public Builder SetLights(int argb, int onMs, int offMs) => this;

            public Builder SetWhen(long when) => this;

            public Builder SetShowWhen(bool show) => this;

            public Builder SetVisibility(int visibility) => this;

            public Builder SetNumber(int number) => this;

            public Builder SetChannelId(string channelId)
            {
                _notification.ChannelId = channelId;
                return this;
            }

            /// <summary>
            /// Only the text of a BigTextStyle is used, and it replaces the content text. The
            /// support library keeps the style apart and leaves the collapsed text as set.
            /// </summary>
            public Builder SetStyle(Style style)
            {
                if (style is BigTextStyle big && big.Text != null)
                {
                    _notification.Text = big.Text;
                }
                return this;
            }

            public Builder SetProgress(int max, int progress, bool indeterminate) => this;

            public Builder SetContentIntent(PendingIntent intent)
            {
                _notification.ContentIntent = intent;
                return this;
            }

            public Builder SetDeleteIntent(PendingIntent intent) => this;

            public Builder SetFullScreenIntent(PendingIntent intent, bool highPriority) => this;

            public Builder AddAction(int icon, string title, PendingIntent intent)
            {
                _notification.Actions.Add(new KeyValuePair<string, PendingIntent>(title, intent));
                return this;
            }

            public Builder AddAction(Action action) => AddAction(action.Icon, action.Title, action.ActionIntent);

            public Builder AddAction(int icon, Java.Lang.ICharSequence title, PendingIntent intent) => AddAction(icon, title?.ToString(), intent);

            /// <summary>
            /// Every call returns the same Notification object, so later setter calls still change
            /// a notification that was already built, unlike the support library, which builds a
            /// new one each time.
            /// </summary>
            public Notification Build() => _notification;
        }

        public abstract class Style : Java.Lang.Object
        {
        }

        public class BigTextStyle : Style
        {
            internal string Text { get; private set; }

            public BigTextStyle BigText(string cs)
            {
                Text = cs;
                return this;
            }

            public BigTextStyle BigText(Java.Lang.ICharSequence cs) => BigText(cs?.ToString());

            public BigTextStyle SetBigContentTitle(string title) => this;

            public BigTextStyle SetSummaryText(string cs) => this;
        }

        public class InboxStyle : Style
        {
            public InboxStyle AddLine(string cs) => this;
        }
    }

    public class NotificationManagerCompat : Java.Lang.Object
    {
        readonly NotificationManager _manager;

        NotificationManagerCompat(Context context)
        {
            _manager = NotificationManager.FromContext(context);
        }

        public static NotificationManagerCompat From(Context context) => new NotificationManagerCompat(context);

        public void Notify(int id, Notification notification) => _manager.Notify(id, notification);

        public void Cancel(int id) => _manager.Cancel(id);

        public void CancelAll() => _manager.CancelAll();

        /// <summary>
        /// Always true in this stub, even when the user has turned notifications off.
        /// </summary>
        public bool AreNotificationsEnabled() => true;
    }

    /// <summary>Pages of fragments (used by ViewPager).</summary>
    public abstract class FragmentPagerAdapter : Android.Support.V4.View.PagerAdapter
    {
        readonly FragmentManager _manager;
        readonly Dictionary<int, Fragment> _pages = new Dictionary<int, Fragment>();

        protected FragmentPagerAdapter(FragmentManager fm)
        {
            _manager = fm;
        }

        protected FragmentPagerAdapter(IntPtr javaReference, JniHandleOwnership transfer)
        {
        }

        public abstract Fragment GetItem(int position);

        public virtual long GetItemId(int position) => position;

        public override Java.Lang.Object InstantiateItem(ViewGroup container, int position)
        {
            Fragment fragment;
            if (!_pages.TryGetValue(position, out fragment))
            {
                fragment = GetItem(position);
                _pages[position] = fragment;
                container.Id = container.Id == View.NoId ? View.GenerateViewId() : container.Id;
                _manager.BeginTransaction().Add(container.Id, fragment, "android:switcher:" + container.Id + ":" + GetItemId(position)).Commit();
            }
            return fragment;
        }

        /// <summary>The page's fragment is removed (a later page at the position is made anew).</summary>
        public override void DestroyItem(ViewGroup container, int position, Java.Lang.Object @object)
        {
            if (_pages.TryGetValue(position, out var fragment) && fragment == @object)
            {
                _pages.Remove(position);
                _manager.BeginTransaction().Remove(fragment).Commit();
            }
        }

        public override bool IsViewFromObject(View view, Java.Lang.Object @object) => ((Fragment)@object).View == view;
    }

    /// <summary>
    /// Behaves exactly like FragmentPagerAdapter here: no fragment state is saved when a page is
    /// removed.
    /// </summary>
    public abstract class FragmentStatePagerAdapter : FragmentPagerAdapter
    {
        protected FragmentStatePagerAdapter(FragmentManager fm) : base(fm)
        {
        }

        protected FragmentStatePagerAdapter(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }
    }
}

namespace Android.Support.V4.Content
{
    using View = Android.Views.View;

    public static class ContextCompat
    {
        public static Permission CheckSelfPermission(Context context, string permission) => context.CheckSelfPermission(permission);

        public static Color GetColor(Context context, int id) => context.Resources.GetColor(id);

        public static Android.Graphics.Drawables.Drawable GetDrawable(Context context, int id) => context.Resources.GetDrawable(id);

        public static Android.Content.Res.ColorStateList GetColorStateList(Context context, int id) => context.Resources.GetColorStateList(id);

        public static void StartForegroundService(Context context, Intent intent) => context.StartForegroundService(intent);

        public static Java.IO.File[] GetExternalFilesDirs(Context context, string type) => context.GetExternalFilesDirs(type);

        public static bool StartActivities(Context context, Intent[] intents)
        {
            // Starts each intent one by one and always returns true, where Android starts the
            // intents as one back stack through StartActivities.
            foreach (var intent in intents)
            {
                context.StartActivity(intent);
            }
            return true;
        }
    }

    /// <summary>Shares files of the app as content:// URIs of its authority.</summary>
    public class FileProvider : ContentProviderBase
    {
        /// <summary>
        /// No configured path roots are consulted: any file gets a URI, and the path relative to
        /// the data directory becomes the URI path. The support library throws
        /// IllegalArgumentException for a file outside its configured roots.
        /// </summary>
        public static Android.Net.Uri GetUriForFile(Context context, string authority, Java.IO.File file)
        {
            var root = ActivityThread.Current.DataDirectory;
            var path = file.AbsolutePath;
            var relative = path.StartsWith(root, StringComparison.Ordinal) ? path.Substring(root.Length).TrimStart('/') : path.TrimStart('/');
            var uri = Android.Net.Uri.Parse("content://" + authority + "/" + string.Join("/", relative.Split('/').Select(Uri.EscapeDataString)));
            Shared[uri.ToString()] = path;
            return uri;
        }

        internal static readonly Dictionary<string, string> Shared = new Dictionary<string, string>();

        /// <summary>The file a content URI made by GetUriForFile stands for.</summary>
        public static string PathFor(Android.Net.Uri uri)
        {
            string path;
            return uri != null && Shared.TryGetValue(uri.ToString(), out path) ? path : null;
        }
    }

    public class ContentProviderBase : Java.Lang.Object
    {
    }

    public class LocalBroadcastManager : Java.Lang.Object
    {
        static LocalBroadcastManager _instance;

        /// <summary>
        /// Receivers are registered on the application context and intents go out as system
        /// broadcasts, not only inside the process as with the support library.
        /// </summary>
        public static LocalBroadcastManager GetInstance(Context context) => _instance ?? (_instance = new LocalBroadcastManager());

        public void RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter) => Android.App.Application.Context.RegisterReceiver(receiver, filter);

        public void UnregisterReceiver(BroadcastReceiver receiver) => Android.App.Application.Context.UnregisterReceiver(receiver);

        public bool SendBroadcast(Intent intent)
        {
            Android.App.Application.Context.SendBroadcast(intent);
            // Always true here, where the support library returns whether any receiver matched.
            return true;
        }
    }

    public abstract class WakefulBroadcastReceiver : BroadcastReceiver
    {
        /// <summary>
        /// No wake lock is taken: the service is only started.
        /// </summary>
        public static ComponentName StartWakefulService(Context context, Intent intent) => context.StartService(intent);

        /// <summary>
        /// Always true, where the support library returns false for an intent that carries no wake
        /// lock.
        /// </summary>
        public static bool CompleteWakefulIntent(Intent intent) => true;
    }
}

namespace Android.Support.V4.Content.Res
{
    public static class ResourcesCompat
    {
        /// <summary>
        /// The theme is ignored in this stub.
        /// </summary>
        public static Android.Graphics.Drawables.Drawable GetDrawable(Android.Content.Res.Resources res, int id, Android.Content.Res.Resources.Theme theme) => res.GetDrawable(id);

        public static int GetColor(Android.Content.Res.Resources res, int id, Android.Content.Res.Resources.Theme theme) => res.GetColor(id).ToArgb();

        /// <summary>
        /// No font resource is loaded: a typeface is created from the family named by the
        /// resource's entry name.
        /// </summary>
        public static Typeface GetFont(Context context, int id) => Typeface.Create(context.Resources.GetResourceEntryName(id), TypefaceStyle.Normal);
    }
}

namespace Android.Support.V4.Graphics.Drawable
{
    public static class DrawableCompat
    {
        public static Android.Graphics.Drawables.Drawable Wrap(Android.Graphics.Drawables.Drawable drawable) => drawable;

        public static void SetTint(Android.Graphics.Drawables.Drawable drawable, int tint) => drawable?.SetTint(tint);

        public static void SetTintList(Android.Graphics.Drawables.Drawable drawable, Android.Content.Res.ColorStateList tint) => drawable?.SetTintList(tint);

        public static Android.Graphics.Drawables.Drawable Unwrap(Android.Graphics.Drawables.Drawable drawable) => drawable;
    }
}

namespace Android.Support.V4.View
{
    public static class ViewCompat
    {
        public static void SetElevation(Android.Views.View view, float elevation) => view.Elevation = elevation;

        public static void SetBackgroundTintList(Android.Views.View view, Android.Content.Res.ColorStateList tintList) => view.BackgroundTintList = tintList;

        public static void SetNestedScrollingEnabled(Android.Views.View view, bool enabled) => view.NestedScrollingEnabled = enabled;

        public static bool IsAttachedToWindow(Android.Views.View view) => view.IsAttachedToWindow;

        /// <summary>
        /// Does nothing in this stub.
        /// </summary>
        public static void SetTransitionName(Android.Views.View view, string transitionName)
        {
        }

        public static int GenerateViewId() => Android.Views.View.GenerateViewId();
    }

    public static class GravityCompat
    {
        public const int Start = 8388611;
        public const int End = 8388613;
    }

    /// <summary>Adapter of a ViewPager: pages are made with InstantiateItem.</summary>
    public abstract class PagerAdapter : Java.Lang.Object
    {
        public const int PositionUnchanged = -1;
        public const int PositionNone = -2;

        readonly List<Android.Database.DataSetObserver> _observers = new List<Android.Database.DataSetObserver>();

        public abstract int Count { get; }

        public virtual Java.Lang.Object InstantiateItem(ViewGroup container, int position) => null;

        public virtual void DestroyItem(ViewGroup container, int position, Java.Lang.Object @object)
        {
        }

        public abstract bool IsViewFromObject(Android.Views.View view, Java.Lang.Object @object);

        public virtual int GetItemPosition(Java.Lang.Object @object) => PositionUnchanged;

        public virtual Java.Lang.ICharSequence GetPageTitleFormatted(int position) => null;

        public virtual float GetPageWidth(int position) => 1f;

        public virtual void SetPrimaryItem(ViewGroup container, int position, Java.Lang.Object @object)
        {
        }

        public virtual void StartUpdate(ViewGroup container)
        {
        }

        public virtual void FinishUpdate(ViewGroup container)
        {
        }

        public void RegisterDataSetObserver(Android.Database.DataSetObserver observer) => _observers.Add(observer);

        public void UnregisterDataSetObserver(Android.Database.DataSetObserver observer) => _observers.Remove(observer);

        public virtual void NotifyDataSetChanged()
        {
            foreach (var observer in _observers.ToList())
            {
                observer.OnChanged();
            }
        }
    }

    /// <summary>Shows one page of its adapter at a time (the current item is made, the others when selected).</summary>
    public class ViewPager : ViewGroup
    {
        PagerAdapter _adapter;
        int _currentItem;
        readonly List<IOnPageChangeListener> _listeners = new List<IOnPageChangeListener>();
        readonly Dictionary<int, Java.Lang.Object> _pages = new Dictionary<int, Java.Lang.Object>();

        public ViewPager(Context context) : base(context)
        {
        }

        public ViewPager(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        protected ViewPager(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public int OffscreenPageLimit { get; set; } = 1;

        public int PageMargin { get; set; }

        public PagerAdapter Adapter
        {
            get => _adapter;
            set
            {
                _adapter = value;
                _pages.Clear();
                RemoveAllViews();
                _currentItem = 0;
                if (value != null)
                {
                    // The observer of an earlier adapter stays registered here, while Android's
                    // ViewPager unregisters from the old adapter.
                    value.RegisterDataSetObserver(new PagesObserver(this));
                    Populate();
                }
            }
        }

        sealed class PagesObserver : Android.Database.DataSetObserver
        {
            readonly ViewPager _owner;

            public PagesObserver(ViewPager owner)
            {
                _owner = owner;
            }

            public override void OnChanged() => _owner.DataSetChanged();
        }

        /// <summary>Pages whose object the adapter no longer has (PositionNone) are destroyed, then the current page is made.</summary>
        void DataSetChanged()
        {
            foreach (var page in _pages.ToList())
            {
                if (_adapter.GetItemPosition(page.Value) == PagerAdapter.PositionNone)
                {
                    _pages.Remove(page.Key);
                    _adapter.DestroyItem(this, page.Key, page.Value);
                }
            }
            Populate();
        }

        /// <summary>
        /// Only the current page is ever made, so OffscreenPageLimit has no effect, and pages left
        /// behind stay made; Android's ViewPager makes the neighbouring pages and destroys those
        /// beyond the limit.
        /// </summary>
        void Populate()
        {
            if (_adapter == null || _adapter.Count == 0)
            {
                return;
            }
            _currentItem = Math.Max(0, Math.Min(_currentItem, _adapter.Count - 1));
            if (!_pages.ContainsKey(_currentItem))
            {
                _adapter.StartUpdate(this);
                _pages[_currentItem] = _adapter.InstantiateItem(this, _currentItem);
                _adapter.SetPrimaryItem(this, _currentItem, _pages[_currentItem]);
                _adapter.FinishUpdate(this);
            }
        }

        public int CurrentItem
        {
            get => _currentItem;
            set => SetCurrentItem(value, true);
        }

        /// <summary>The adapter's object of the page shown (what the host example shows; not an Android member).</summary>
        public Java.Lang.Object CurrentPageObject => _pages.TryGetValue(_currentItem, out var page) ? page : null;

        public void SetCurrentItem(int item, bool smoothScroll)
        {
            // An out-of-range item is ignored here, while Android's ViewPager clamps it to the
            // first or the last page. smoothScroll is ignored too, and PageScrolled and
            // PageScrollStateChanged are never raised.
            if (_adapter == null || item < 0 || item >= _adapter.Count)
            {
                return;
            }
            var changed = item != _currentItem;
            _currentItem = item;
            Populate();
            if (changed)
            {
                foreach (var listener in _listeners.ToList())
                {
                    listener.OnPageSelected(item);
                }
                PageSelected?.Invoke(this, new PageSelectedEventArgs(item));
            }
        }

        public event EventHandler<PageSelectedEventArgs> PageSelected;

        public event EventHandler<PageScrolledEventArgs> PageScrolled;

        public event EventHandler<PageScrollStateChangedEventArgs> PageScrollStateChanged;

        public void AddOnPageChangeListener(IOnPageChangeListener listener) => _listeners.Add(listener);

        public void RemoveOnPageChangeListener(IOnPageChangeListener listener) => _listeners.Remove(listener);

        public void ClearOnPageChangeListeners() => _listeners.Clear();

        /// <summary>
        /// No transformer is applied in this stub.
        /// </summary>
        public void SetPageTransformer(bool reverseDrawingOrder, IPageTransformer transformer)
        {
        }

        public interface IOnPageChangeListener : IJavaObject
        {
            void OnPageScrollStateChanged(int state);

            void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels);

            void OnPageSelected(int position);
        }

        public interface IPageTransformer : IJavaObject
        {
            void TransformPage(Android.Views.View page, float position);
        }

        public class PageSelectedEventArgs : EventArgs
        {
            public PageSelectedEventArgs(int position)
            {
                Position = position;
            }

            public int Position { get; }
        }

        public class PageScrolledEventArgs : EventArgs
        {
            public int Position { get; set; }

            public float PositionOffset { get; set; }

            public int PositionOffsetPixels { get; set; }
        }

        public class PageScrollStateChangedEventArgs : EventArgs
        {
            public int State { get; set; }
        }
    }

    public class MenuItemCompat
    {
        public static Android.Views.View GetActionView(IMenuItem item) => item.ActionView;
    }
}

namespace Android.Support.V4.Widget
{
    using View = Android.Views.View;

    /// <summary>A layout with drawers that open and close.</summary>
    public class DrawerLayout : ViewGroup
    {
        public const int LockModeUnlocked = 0;
        public const int LockModeLockedClosed = 1;
        public const int LockModeLockedOpen = 2;

        readonly HashSet<int> _open = new HashSet<int>();
        readonly List<IDrawerListener> _listeners = new List<IDrawerListener>();

        public DrawerLayout(Context context) : base(context)
        {
        }

        public DrawerLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public DrawerLayout(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
        }

        protected DrawerLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public int LockMode { get; private set; }

        public event EventHandler<DrawerOpenedEventArgs> DrawerOpened;

        public event EventHandler<DrawerClosedEventArgs> DrawerClosed;

        public event EventHandler<DrawerSlideEventArgs> DrawerSlide;

        public event EventHandler<DrawerStateChangedEventArgs> DrawerStateChanged;

        public void AddDrawerListener(IDrawerListener listener) => _listeners.Add(listener);

        public void RemoveDrawerListener(IDrawerListener listener) => _listeners.Remove(listener);

        public void SetDrawerListener(IDrawerListener listener)
        {
            _listeners.Clear();
            if (listener != null)
            {
                _listeners.Add(listener);
            }
        }

        public void SetDrawerLockMode(int lockMode) => LockMode = lockMode;

        /// <summary>
        /// The edge gravity is ignored, so one lock mode holds for both drawers.
        /// </summary>
        public void SetDrawerLockMode(int lockMode, int edgeGravity) => LockMode = lockMode;

        public void SetDrawerShadow(int resId, int gravity)
        {
        }

        public void SetScrimColor(Color color)
        {
        }

        public bool IsDrawerOpen(int drawerGravity) => _open.Contains(Side(drawerGravity));

        public bool IsDrawerOpen(Android.Views.View drawer) => _open.Contains(Side(GravityOf(drawer)));

        public bool IsDrawerVisible(int drawerGravity) => IsDrawerOpen(drawerGravity);

        public bool IsDrawerVisible(Android.Views.View drawer) => IsDrawerOpen(drawer);

        public void OpenDrawer(int gravity) => SetOpen(Side(gravity), true, FindDrawer(gravity));

        /// <summary>
        /// The animate flag is ignored; the drawer opens at once.
        /// </summary>
        public void OpenDrawer(int gravity, bool animate) => OpenDrawer(gravity);

        public void OpenDrawer(Android.Views.View drawerView) => SetOpen(Side(GravityOf(drawerView)), true, drawerView);

        public void CloseDrawer(int gravity) => SetOpen(Side(gravity), false, FindDrawer(gravity));

        public void CloseDrawer(int gravity, bool animate) => CloseDrawer(gravity);

        public void CloseDrawer(Android.Views.View drawerView) => SetOpen(Side(GravityOf(drawerView)), false, drawerView);

        public void CloseDrawers()
        {
            foreach (var side in _open.ToList())
            {
                SetOpen(side, false, FindDrawer(side));
            }
        }

        /// <summary>
        /// Start and End always act as left and right, as in a left-to-right layout, where the
        /// support library resolves them by the layout direction.
        /// </summary>
        static int Side(int gravity) => (gravity & 5) == 5 || (gravity & Android.Support.V4.View.GravityCompat.End) == Android.Support.V4.View.GravityCompat.End ? 5 : 3;

        static int GravityOf(Android.Views.View drawer)
        {
            var layoutParams = drawer?.LayoutParameters as LayoutParams;
            return layoutParams == null ? 3 : (int)layoutParams.Gravity;
        }

        Android.Views.View FindDrawer(int gravity) => ChildViews.FirstOrDefault(c => c.LayoutParameters is LayoutParams p && p.Gravity != 0 && Side((int)p.Gravity) == Side(gravity));

        /// <summary>
        /// Listeners get a single slide offset of 1 or 0 and then the opened or closed call, with
        /// no offsets in between. OnDrawerStateChanged and DrawerStateChanged are never raised.
        /// </summary>
        void SetOpen(int side, bool open, Android.Views.View drawer)
        {
            if (open ? !_open.Add(side) : !_open.Remove(side))
            {
                return;
            }
            foreach (var listener in _listeners.ToList())
            {
                listener.OnDrawerSlide(drawer, open ? 1f : 0f);
                if (open)
                {
                    listener.OnDrawerOpened(drawer);
                }
                else
                {
                    listener.OnDrawerClosed(drawer);
                }
            }
            DrawerSlide?.Invoke(this, new DrawerSlideEventArgs(drawer, open ? 1f : 0f));
            if (open)
            {
                DrawerOpened?.Invoke(this, new DrawerOpenedEventArgs(drawer));
            }
            else
            {
                DrawerClosed?.Invoke(this, new DrawerClosedEventArgs(drawer));
            }
        }

        public interface IDrawerListener : IJavaObject
        {
            void OnDrawerClosed(Android.Views.View drawerView);

            void OnDrawerOpened(Android.Views.View drawerView);

            void OnDrawerSlide(Android.Views.View drawerView, float slideOffset);

            void OnDrawerStateChanged(int newState);
        }

        public class SimpleDrawerListener : Java.Lang.Object, IDrawerListener
        {
            public virtual void OnDrawerClosed(Android.Views.View drawerView)
            {
            }

            public virtual void OnDrawerOpened(Android.Views.View drawerView)
            {
            }

            public virtual void OnDrawerSlide(Android.Views.View drawerView, float slideOffset)
            {
            }

            public virtual void OnDrawerStateChanged(int newState)
            {
            }
        }

        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height)
            {
            }

            public LayoutParams(int width, int height, int gravity) : base(width, height)
            {
                Gravity = (GravityFlags)gravity;
            }

            public GravityFlags Gravity { get; set; }
        }

        public class DrawerOpenedEventArgs : EventArgs
        {
            public DrawerOpenedEventArgs(Android.Views.View drawerView)
            {
                DrawerView = drawerView;
            }

            public Android.Views.View DrawerView { get; }
        }

        public class DrawerClosedEventArgs : EventArgs
        {
            public DrawerClosedEventArgs(Android.Views.View drawerView)
            {
                DrawerView = drawerView;
            }

            public Android.Views.View DrawerView { get; }
        }

        public class DrawerSlideEventArgs : EventArgs
        {
            public DrawerSlideEventArgs(Android.Views.View drawerView, float slideOffset)
            {
                DrawerView = drawerView;
                SlideOffset = slideOffset;
            }

            public Android.Views.View DrawerView { get; }

            public float SlideOffset { get; }
        }

        public class DrawerStateChangedEventArgs : EventArgs
        {
            public DrawerStateChangedEventArgs(int newState)
            {
                NewState = newState;
            }

            public int NewState { get; }
        }
    }

    public class NestedScrollView : FrameLayout
    {
        public NestedScrollView(Context context) : base(context)
        {
        }

        public NestedScrollView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        protected NestedScrollView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// Returns true without scrolling, unlike the support library, which scrolls to the top or
        /// the bottom.
        /// </summary>
        public bool FullScroll(FocusSearchDirection direction) => true;

        /// <summary>
        /// Jumps to the position at once, with no animation.
        /// </summary>
        public void SmoothScrollTo(int x, int y) => ScrollTo(x, y);
    }

    public class SwipeRefreshLayout : ViewGroup
    {
        public SwipeRefreshLayout(Context context) : base(context)
        {
        }

        public SwipeRefreshLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public bool Refreshing { get; set; }

        public event EventHandler Refresh;

        /// <summary>The user pulls to refresh.</summary>
        public void PullToRefresh()
        {
            Refreshing = true;
            Refresh?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// The colors are ignored in this stub.
        /// </summary>
        public void SetColorSchemeResources(params int[] colorResIds)
        {
        }
    }

    public class ContentLoadingProgressBar : ProgressBar
    {
        public ContentLoadingProgressBar(Context context) : base(context)
        {
        }

        public ContentLoadingProgressBar(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        protected ContentLoadingProgressBar(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// Shows and hides at once. The support library waits 500 ms before showing the bar and
        /// keeps it shown for at least 500 ms.
        /// </summary>
        public void Show() => Visibility = ViewStates.Visible;

        public void Hide() => Visibility = ViewStates.Gone;
    }

    public static class TextViewCompat
    {
        public static void SetTextAppearance(TextView textView, int resId) => textView.SetTextAppearance(resId);

        /// <summary>
        /// Does nothing in this stub.
        /// </summary>
        public static void SetAutoSizeTextTypeWithDefaults(TextView textView, int autoSizeTextType)
        {
        }
    }
}
