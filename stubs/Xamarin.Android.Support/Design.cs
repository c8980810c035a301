// Stand-in for the Android design, constraint-layout and transition support libraries written for
// this project: the layouts keep their children, the snackbar records what it shows, the bottom
// sheet keeps its state.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Android.Support.Design.Widget
{
    /// <summary>
    /// Imitates support-library widgets by keeping their state in fields and lists. AppBarLayout
    /// reports offsets at once, Snackbar records what it shows, and BottomSheetBehavior keeps one
    /// behaviour per view and calls its callback on each change. TabLayout tracks its tabs and the
    /// selected position. Nothing is animated.
    /// </summary>
    public class CoordinatorLayout : ViewGroup
    {
        public CoordinatorLayout(Context context) : base(context)
        {
        }

        public CoordinatorLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public CoordinatorLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        protected CoordinatorLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>The children of a layout file get the coordinator's own layout parameters.</summary>
        public override ViewGroup.LayoutParams GenerateLayoutParams(IAttributeSet attrs) => new LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);

        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height)
            {
            }

            public LayoutParams(ViewGroup.LayoutParams source) : base(source)
            {
            }

            public Behavior Behavior { get; set; }

            public GravityFlags Gravity { get; set; }

            public int AnchorId { get; set; } = View.NoId;
        }

        public abstract class Behavior : Java.Lang.Object
        {
            protected Behavior()
            {
            }

            protected Behavior(Context context, IAttributeSet attrs)
            {
            }

            public virtual bool LayoutDependsOn(CoordinatorLayout parent, Java.Lang.Object child, View dependency) => false;

            /// <summary>Called when a view this one depends on changed; true when this view moved.</summary>
            public virtual bool OnDependentViewChanged(CoordinatorLayout parent, Java.Lang.Object child, View dependency) => false;
        }
    }

    public class AppBarLayout : LinearLayout
    {
        readonly List<IOnOffsetChangedListener> _listeners = new List<IOnOffsetChangedListener>();
        int _offset;

        public AppBarLayout(Context context) : base(context)
        {
            Orientation = Orientation.Vertical;
        }

        public AppBarLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Orientation = Orientation.Vertical;
        }

        protected AppBarLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public int TotalScrollRange => ChildViews.Sum(c => c.Height);

        public bool Expanded { get; private set; } = true;

        public event EventHandler<OffsetChangedEventArgs> OffsetChanged;

        public void AddOnOffsetChangedListener(IOnOffsetChangedListener listener) => _listeners.Add(listener);

        public void RemoveOnOffsetChangedListener(IOnOffsetChangedListener listener) => _listeners.Remove(listener);

        public void SetExpanded(bool expanded) => SetExpanded(expanded, true);

        /// <summary>
        /// The animate flag is ignored and listeners get only the final offset, at once, while the
        /// library animates the bar.
        /// </summary>
        public void SetExpanded(bool expanded, bool animate)
        {
            Expanded = expanded;
            SetOffset(expanded ? 0 : -TotalScrollRange);
        }

        void SetOffset(int offset)
        {
            _offset = offset;
            foreach (var listener in _listeners.ToList())
            {
                listener.OnOffsetChanged(this, offset);
            }
            OffsetChanged?.Invoke(this, new OffsetChangedEventArgs(this, offset));
        }

        public interface IOnOffsetChangedListener : IJavaObject
        {
            void OnOffsetChanged(AppBarLayout appBarLayout, int verticalOffset);
        }

        public class OffsetChangedEventArgs : EventArgs
        {
            public OffsetChangedEventArgs(AppBarLayout appBarLayout, int verticalOffset)
            {
                AppBarLayout = appBarLayout;
                VerticalOffset = verticalOffset;
            }

            public AppBarLayout AppBarLayout { get; }

            public int VerticalOffset { get; }
        }

        public class Behavior : CoordinatorLayout.Behavior
        {
            public Behavior()
            {
            }

            public Behavior(Context context, IAttributeSet attrs) : base(context, attrs)
            {
            }

            public DragCallback Callback { get; private set; }

            public void SetDragCallback(DragCallback callback) => Callback = callback;

            public abstract class DragCallback : Java.Lang.Object
            {
                public abstract bool CanDrag(Java.Lang.Object appBarLayout);
            }
        }

        public class ScrollingViewBehavior : CoordinatorLayout.Behavior
        {
            public ScrollingViewBehavior()
            {
            }

            public ScrollingViewBehavior(Context context, IAttributeSet attrs) : base(context, attrs)
            {
            }
        }

        public new class LayoutParams : LinearLayout.LayoutParams
        {
            public const int ScrollFlagScroll = 1;
            public const int ScrollFlagExitUntilCollapsed = 2;
            public const int ScrollFlagEnterAlways = 4;
            public const int ScrollFlagSnap = 16;

            public LayoutParams(int width, int height) : base(width, height)
            {
            }

            public int ScrollFlags { get; set; }
        }
    }

    public class CollapsingToolbarLayout : FrameLayout
    {
        public CollapsingToolbarLayout(Context context) : base(context)
        {
        }

        public CollapsingToolbarLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public string Title { get; set; }

        public bool TitleEnabled { get; set; }
    }

    public class FloatingActionButton : ImageButton
    {
        public FloatingActionButton(Context context) : base(context)
        {
        }

        public FloatingActionButton(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public FloatingActionButton(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        protected FloatingActionButton(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public bool IsOrWillBeShown => Visibility == ViewStates.Visible;

        public bool IsOrWillBeHidden => Visibility != ViewStates.Visible;

        public int Size { get; set; }

        public bool UseCompatPadding { get; set; }

        public void Show() => Visibility = ViewStates.Visible;

        public void Hide() => Visibility = ViewStates.Gone;

        public void SetVisibility([GeneratedEnum] ViewStates visibility) => Visibility = visibility;
    }

    /// <summary>A short message at the bottom of the screen: shown messages are recorded.</summary>
    public class Snackbar : Java.Lang.Object
    {
        public const int LengthIndefinite = -2;
        public const int LengthShort = -1;
        public const int LengthLong = 0;

        Action<View> _action;

        /// <summary>
        /// A null view is accepted here and falls back to the application context, while the
        /// library's Make throws when it finds no suitable parent.
        /// </summary>
        Snackbar(View view, string text, int duration)
        {
            View = new FrameLayout(view?.Context ?? Android.App.Application.Context);
            Text = text;
            Duration = duration;
        }

        public View View { get; }

        public string Text { get; private set; }

        public string ActionText { get; private set; }

        public int Duration { get; set; }

        public bool IsShown { get; private set; }

        public static Snackbar Make(View view, string text, int duration) => new Snackbar(view, text, duration);

        public static Snackbar Make(View view, Java.Lang.ICharSequence text, int duration) => new Snackbar(view, text?.ToString(), duration);

        public static Snackbar Make(View view, int resId, int duration) => new Snackbar(view, (view?.Resources ?? Android.App.ActivityThread.Current.Resources).GetString(resId), duration);

        public Snackbar SetText(string message)
        {
            Text = message;
            return this;
        }

        public Snackbar SetAction(string text, Action<View> clickHandler)
        {
            ActionText = text;
            _action = clickHandler;
            return this;
        }

        public Snackbar SetAction(int resId, Action<View> clickHandler) => SetAction(View.Resources.GetString(resId), clickHandler);

        public Snackbar SetAction(string text, View.IOnClickListener listener) => SetAction(text, v => listener.OnClick(v));

        public Snackbar SetAction(int resId, View.IOnClickListener listener) => SetAction(View.Resources.GetString(resId), listener);

        public Snackbar SetActionTextColor(Android.Graphics.Color color) => this;

        public Snackbar SetDuration(int duration)
        {
            Duration = duration;
            return this;
        }

        /// <summary>
        /// Nothing appears on screen and no timer dismisses it: the text is only recorded, and
        /// IsShown stays true until Dismiss or ClickAction.
        /// </summary>
        public void Show()
        {
            IsShown = true;
            Android.App.ActivityThread.Current.Record("snackbar", ActionText, Text);
        }

        public void Dismiss() => IsShown = false;

        /// <summary>The user presses the snackbar's action.</summary>
        public void ClickAction()
        {
            _action?.Invoke(View);
            Dismiss();
        }
    }

    /// <summary>A bottom sheet: it keeps its state and peek height and tells its callback.</summary>
    public class BottomSheetBehavior : CoordinatorLayout.Behavior
    {
        public const int StateDragging = 1;
        public const int StateSettling = 2;
        public const int StateExpanded = 3;
        public const int StateCollapsed = 4;
        public const int StateHidden = 5;
        public const int StateHalfExpanded = 6;

        static readonly Dictionary<View, BottomSheetBehavior> _behaviors = new Dictionary<View, BottomSheetBehavior>();
        BottomSheetCallback _callback;
        int _state = StateCollapsed;
        View _view;

        public BottomSheetBehavior()
        {
        }

        public BottomSheetBehavior(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public static BottomSheetBehavior From(View view)
        {
            lock (_behaviors)
            {
                BottomSheetBehavior behavior;
                if (!_behaviors.TryGetValue(view, out behavior))
                {
                    // Any view is accepted here, and without a BottomSheetBehavior in its
                    // parameters a new one is made and cached, while the library throws
                    // IllegalArgumentException.
                    behavior = (view.LayoutParameters as CoordinatorLayout.LayoutParams)?.Behavior as BottomSheetBehavior ?? new BottomSheetBehavior();
                    behavior._view = view;
                    _behaviors[view] = behavior;
                }
                return behavior;
            }
        }

        public int PeekHeight { get; set; }

        public bool Hideable { get; set; }

        public bool SkipCollapsed { get; set; }

        public int State
        {
            get => _state;
            // The state and the callback change at once, with no settling and no OnSlide calls,
            // while the library animates and rejects StateDragging and StateSettling.
            set
            {
                if (_state == value)
                {
                    return;
                }
                _state = value;
                _callback?.OnStateChanged(_view, value);
            }
        }

        public void SetBottomSheetCallback(BottomSheetCallback callback) => _callback = callback;

        public abstract class BottomSheetCallback : Java.Lang.Object
        {
            public abstract void OnSlide(View bottomSheet, float slideOffset);

            public abstract void OnStateChanged(View bottomSheet, int newState);
        }
    }

    public class BottomSheetDialog : Android.Support.V7.App.AppCompatDialog
    {
        public BottomSheetDialog(Context context) : base(context)
        {
        }
    }

    public class TabLayout : HorizontalScrollView
    {
        readonly List<Tab> _tabs = new List<Tab>();

        public TabLayout(Context context) : base(context)
        {
        }

        public TabLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        protected TabLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public int TabCount => _tabs.Count;

        public int SelectedTabPosition { get; private set; } = -1;

        public event EventHandler<TabSelectedEventArgs> TabSelected;

        public Tab NewTab() => new Tab(this);

        /// <summary>
        /// The first tab only sets the position to 0 and raises no TabSelected, while the library
        /// selects it and tells its listeners.
        /// </summary>
        public void AddTab(Tab tab)
        {
            _tabs.Add(tab);
            if (SelectedTabPosition < 0)
            {
                SelectedTabPosition = 0;
            }
        }

        public Tab GetTabAt(int index) => index >= 0 && index < _tabs.Count ? _tabs[index] : null;

        public void RemoveAllTabs()
        {
            _tabs.Clear();
            SelectedTabPosition = -1;
        }

        /// <summary>
        /// Empty here: no tabs come from the pager's adapter, unlike in the library.
        /// </summary>
        public void SetupWithViewPager(Android.Support.V4.View.ViewPager viewPager)
        {
        }

        /// <summary>
        /// TabSelected fires even for the already selected tab, where the library reports a
        /// reselection.
        /// </summary>
        internal void Select(Tab tab)
        {
            SelectedTabPosition = _tabs.IndexOf(tab);
            TabSelected?.Invoke(this, new TabSelectedEventArgs(tab));
        }

        public sealed class Tab : Java.Lang.Object
        {
            readonly TabLayout _parent;

            internal Tab(TabLayout parent)
            {
                _parent = parent;
            }

            public string Text { get; private set; }

            public Java.Lang.Object Tag { get; set; }

            public View CustomView { get; private set; }

            public int Position => _parent._tabs.IndexOf(this);

            public Tab SetText(string text)
            {
                Text = text;
                return this;
            }

            public Tab SetText(int resId) => SetText(_parent.Resources.GetString(resId));

            public Tab SetIcon(int resId) => this;

            public Tab SetCustomView(View view)
            {
                CustomView = view;
                return this;
            }

            public void Select() => _parent.Select(this);
        }

        public class TabSelectedEventArgs : EventArgs
        {
            public TabSelectedEventArgs(Tab tab)
            {
                Tab = tab;
            }

            public Tab Tab { get; }
        }
    }

    public class NavigationView : FrameLayout
    {
        readonly Android.Views.Menu _menu = new Android.Views.Menu();
        readonly List<View> _headers = new List<View>();

        public NavigationView(Context context) : base(context)
        {
        }

        public NavigationView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        protected NavigationView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public IMenu Menu => _menu;

        public int HeaderCount => _headers.Count;

        public event EventHandler<NavigationItemSelectedEventArgs> NavigationItemSelected;

        public View GetHeaderView(int index) => _headers[index];

        public View InflateHeaderView(int res)
        {
            var view = LayoutInflater.From(Context).Inflate(res, this, false);
            _headers.Add(view);
            AddView(view);
            return view;
        }

        public void SetCheckedItem(int id)
        {
        }

        /// <summary>The user picks a menu item.</summary>
        public void SelectItem(IMenuItem item) => NavigationItemSelected?.Invoke(this, new NavigationItemSelectedEventArgs(true, item));

        public class NavigationItemSelectedEventArgs : EventArgs
        {
            public NavigationItemSelectedEventArgs(bool handled, IMenuItem menuItem)
            {
                Handled = handled;
                MenuItem = menuItem;
            }

            public bool Handled { get; set; }

            public IMenuItem MenuItem { get; }
        }
    }

    public class TextInputLayout : LinearLayout
    {
        public TextInputLayout(Context context) : base(context)
        {
        }

        public TextInputLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        protected TextInputLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// Setting Error only stores it, so nothing is shown and ErrorEnabled stays as it was,
        /// while the library turns errors on for non-empty text.
        /// </summary>
        public string Error { get; set; }

        public bool ErrorEnabled { get; set; }

        public string Hint { get; set; }

        public bool HintEnabled { get; set; } = true;

        public bool PasswordVisibilityToggleEnabled { get; set; }

        public EditText EditText => ChildViews.OfType<EditText>().FirstOrDefault();
    }

    public class TextInputEditText : EditText
    {
        public TextInputEditText(Context context) : base(context)
        {
        }

        public TextInputEditText(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }

    public class BottomNavigationView : FrameLayout
    {
        public BottomNavigationView(Context context) : base(context)
        {
        }

        public BottomNavigationView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public IMenu Menu { get; } = new Android.Views.Menu();

        public int SelectedItemId { get; set; }
    }
}

namespace Android.Support.Constraints
{
    public class ConstraintLayout : ViewGroup
    {
        public ConstraintLayout(Context context) : base(context)
        {
        }

        public ConstraintLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public ConstraintLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        protected ConstraintLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height)
            {
            }

            public LayoutParams(ViewGroup.LayoutParams source) : base(source)
            {
            }
        }
    }

    /// <summary>
    /// All three methods are empty, so no constraints are copied or applied, unlike in the library.
    /// </summary>
    public class ConstraintSet : Java.Lang.Object
    {
        public void Clone(ConstraintLayout constraintLayout)
        {
        }

        public void ApplyTo(ConstraintLayout constraintLayout)
        {
        }

        public void SetVisibility(int viewId, int visibility)
        {
        }
    }
}

namespace Android.Support.Transitions
{
    public class Transition : Java.Lang.Object
    {
        public Transition SetDuration(long duration) => this;
    }

    public class AutoTransition : Transition
    {
    }

    public class ChangeBounds : Transition
    {
    }

    public class Fade : Transition
    {
    }

    /// <summary>Transitions end at once here: the changes the code makes next show as they are.</summary>
    public static class TransitionManager
    {
        public static void BeginDelayedTransition(ViewGroup sceneRoot)
        {
        }

        public static void BeginDelayedTransition(ViewGroup sceneRoot, Transition transition)
        {
        }
    }
}
