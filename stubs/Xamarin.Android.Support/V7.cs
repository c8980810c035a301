// Stand-in for the Android support library v7 (AppCompat, RecyclerView, CardView) written for this
// project: AppCompat activities and dialogs, the toolbar, and a RecyclerView that builds a row for
// each item of its adapter.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Android.Support.V7.App
{
    public class ActionBar : Java.Lang.Object
    {
        public string Title { get; set; }

        public string Subtitle { get; set; }

        public bool IsShowing { get; private set; } = true;

        public bool DisplayHomeAsUpEnabled { get; private set; }

        public Android.Views.View CustomView { get; private set; }

        public float Elevation { get; set; }

        /// <summary>
        /// The height is always 56 in this stub, whether the bar is shown or hidden; the support
        /// library's ActionBar reports the bar's current height in pixels.
        /// </summary>
        public int Height => 56;

        public void Show() => IsShowing = true;

        public void Hide() => IsShowing = false;

        public void SetDisplayHomeAsUpEnabled(bool showHomeAsUp) => DisplayHomeAsUpEnabled = showHomeAsUp;

        /// <summary>
        /// This stub ignores the argument of this setter and of the other display-option setters
        /// that have empty bodies. In the support library, these setters change which parts of the
        /// bar (home, title, custom view, up indicator) are shown.
        /// </summary>
        public void SetHomeButtonEnabled(bool enabled)
        {
        }

        public void SetDisplayShowHomeEnabled(bool showHome)
        {
        }

        public void SetDisplayShowTitleEnabled(bool showTitle)
        {
        }

        public void SetDisplayShowCustomEnabled(bool showCustom)
        {
        }

        public void SetHomeAsUpIndicator(int resId)
        {
        }

        public void SetHomeAsUpIndicator(Android.Graphics.Drawables.Drawable indicator)
        {
        }

        public void SetCustomView(Android.Views.View view) => CustomView = view;

        public void SetTitle(int resId) => Title = ActivityThread.Current.Resources.GetString(resId);

        public void SetBackgroundDrawable(Android.Graphics.Drawables.Drawable d)
        {
        }
    }

    /// <summary>An AppCompat activity: a fragment activity with a support action bar (or a toolbar set as one).</summary>
    public class AppCompatActivity : Android.Support.V4.App.FragmentActivity
    {
        ActionBar _actionBar = new ActionBar();

        public AppCompatActivity()
        {
        }

        protected AppCompatActivity(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public ActionBar SupportActionBar => _actionBar;

        public Android.Support.V7.Widget.Toolbar SupportToolbar { get; private set; }

        public void SetSupportActionBar(Android.Support.V7.Widget.Toolbar toolbar)
        {
            SupportToolbar = toolbar;
            _actionBar = toolbar == null ? new ActionBar() : toolbar.AsActionBar;
        }

        public AppCompatDelegate Delegate { get; } = new AppCompatDelegate();

        /// <summary>
        /// This stub always goes back and returns true. The support library navigates to the parent
        /// activity when one is declared, and otherwise returns false.
        /// </summary>
        public virtual bool OnSupportNavigateUp()
        {
            OnBackPressed();
            return true;
        }

        /// <summary>
        /// This stub returns true for any feature id and applies nothing. The support library
        /// returns whether the feature could be requested.
        /// </summary>
        public bool SupportRequestWindowFeature(int featureId) => true;

        public new MenuInflater MenuInflater => new MenuInflater(this);
    }

    public class AppCompatDelegate : Java.Lang.Object
    {
        public const int ModeNightNo = 1;
        public const int ModeNightYes = 2;

        public static int DefaultNightMode { get; set; } = ModeNightNo;

        public static bool CompatVectorFromResourcesEnabled { get; set; }
    }

    /// <summary>The AppCompat alert dialog (same behaviour as the platform one).</summary>
    public class AlertDialog : Android.App.AlertDialog
    {
        protected AlertDialog(Context context) : base(context)
        {
        }

        public new class Builder : Android.App.AlertDialog.Builder
        {
            public Builder(Context context) : base(context)
            {
            }

            public Builder(Context context, int themeResId) : base(context, themeResId)
            {
            }

            protected override Android.App.AlertDialog NewDialog(Context context) => new AlertDialog(context);

            public new AlertDialog Create() => (AlertDialog)base.Create();

            public new Builder SetTitle(string title) => (Builder)base.SetTitle(title);

            public new Builder SetTitle(int titleId) => (Builder)base.SetTitle(titleId);

            public new Builder SetTitle(Java.Lang.ICharSequence title) => (Builder)base.SetTitle(title);

            public new Builder SetMessage(string message) => (Builder)base.SetMessage(message);

            public new Builder SetMessage(int messageId) => (Builder)base.SetMessage(messageId);

            public new Builder SetMessage(Java.Lang.ICharSequence message) => (Builder)base.SetMessage(message);

            public new Builder SetView(Android.Views.View view) => (Builder)base.SetView(view);

            public new Builder SetView(int layoutResId) => (Builder)base.SetView(layoutResId);

            public new Builder SetCancelable(bool cancelable) => (Builder)base.SetCancelable(cancelable);

            public new Builder SetIcon(int iconId) => (Builder)base.SetIcon(iconId);

            public new Builder SetCustomTitle(Android.Views.View customTitleView) => (Builder)base.SetCustomTitle(customTitleView);

            public new Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) => (Builder)base.SetPositiveButton(text, handler);

            public new Builder SetPositiveButton(int textId, EventHandler<DialogClickEventArgs> handler) => (Builder)base.SetPositiveButton(textId, handler);

            public new Builder SetPositiveButton(string text, IDialogInterfaceOnClickListener listener) => (Builder)base.SetPositiveButton(text, listener);

            public new Builder SetPositiveButton(int textId, IDialogInterfaceOnClickListener listener) => (Builder)base.SetPositiveButton(textId, listener);

            public new Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) => (Builder)base.SetNegativeButton(text, handler);

            public new Builder SetNegativeButton(int textId, EventHandler<DialogClickEventArgs> handler) => (Builder)base.SetNegativeButton(textId, handler);

            public new Builder SetNegativeButton(string text, IDialogInterfaceOnClickListener listener) => (Builder)base.SetNegativeButton(text, listener);

            public new Builder SetNegativeButton(int textId, IDialogInterfaceOnClickListener listener) => (Builder)base.SetNegativeButton(textId, listener);

            public new Builder SetNeutralButton(string text, EventHandler<DialogClickEventArgs> handler) => (Builder)base.SetNeutralButton(text, handler);

            public new Builder SetNeutralButton(int textId, EventHandler<DialogClickEventArgs> handler) => (Builder)base.SetNeutralButton(textId, handler);

            public new Builder SetItems(string[] items, EventHandler<DialogClickEventArgs> handler) => (Builder)base.SetItems(items, handler);

            public new Builder SetSingleChoiceItems(string[] items, int checkedItem, EventHandler<DialogClickEventArgs> handler) => (Builder)base.SetSingleChoiceItems(items, checkedItem, handler);

            public new Builder SetMultiChoiceItems(string[] items, bool[] checkedItems, EventHandler<DialogMultiChoiceClickEventArgs> handler) => (Builder)base.SetMultiChoiceItems(items, checkedItems, handler);

            public new Builder SetOnDismissListener(IDialogInterfaceOnDismissListener listener) => (Builder)base.SetOnDismissListener(listener);

            public new Builder SetOnCancelListener(IDialogInterfaceOnCancelListener listener) => (Builder)base.SetOnCancelListener(listener);
        }
    }

    public class ActionBarDrawerEventArgs : EventArgs
    {
        public ActionBarDrawerEventArgs(Android.Views.View drawerView)
        {
            DrawerView = drawerView;
        }

        public Android.Views.View DrawerView { get; }
    }

    public class AppCompatDialog : Dialog
    {
        public AppCompatDialog(Context context) : base(context)
        {
        }

        public AppCompatDialog(Context context, int theme) : base(context, theme)
        {
        }
    }

    public class AppCompatDialogFragment : Android.Support.V4.App.DialogFragment
    {
        public AppCompatDialogFragment()
        {
        }

        protected AppCompatDialogFragment(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// This stub builds the dialog from the activity alone. The support library also passes the
        /// fragment's theme.
        /// </summary>
        public override Dialog OnCreateDialog(Bundle savedInstanceState) => new AppCompatDialog(Activity);
    }

    /// <summary>Ties the drawer to the toolbar's home button.</summary>
    public class ActionBarDrawerToggle : Java.Lang.Object, Android.Support.V4.Widget.DrawerLayout.IDrawerListener
    {
        readonly Android.Support.V4.Widget.DrawerLayout _drawer;

        public ActionBarDrawerToggle(Android.App.Activity activity, Android.Support.V4.Widget.DrawerLayout drawerLayout, int openDrawerContentDescRes, int closeDrawerContentDescRes)
        {
            _drawer = drawerLayout;
        }

        public ActionBarDrawerToggle(Android.App.Activity activity, Android.Support.V4.Widget.DrawerLayout drawerLayout, Android.Support.V7.Widget.Toolbar toolbar, int openDrawerContentDescRes, int closeDrawerContentDescRes)
        {
            _drawer = drawerLayout;
            if (toolbar != null)
            {
                // In this stub the toolbar button toggles the drawer even when
                // DrawerIndicatorEnabled is false. The support library only toggles while the
                // indicator is enabled.
                toolbar.NavigationClick += (s, e) => Toggle();
            }
        }

        public bool DrawerIndicatorEnabled { get; set; } = true;

        public event EventHandler<ActionBarDrawerEventArgs> DrawerOpened;

        public event EventHandler<ActionBarDrawerEventArgs> DrawerClosed;

        public event EventHandler<Android.Support.V4.Widget.DrawerLayout.DrawerSlideEventArgs> DrawerSlide;

        public event EventHandler<Android.Support.V4.Widget.DrawerLayout.DrawerStateChangedEventArgs> DrawerStateChanged;

        void Toggle()
        {
            if (_drawer.IsDrawerOpen(Android.Support.V4.View.GravityCompat.Start))
            {
                _drawer.CloseDrawer(Android.Support.V4.View.GravityCompat.Start);
            }
            else
            {
                _drawer.OpenDrawer(Android.Support.V4.View.GravityCompat.Start);
            }
        }

        /// <summary>
        /// This stub leaves the toolbar icon unchanged. The support library updates the indicator
        /// to match whether the drawer is open.
        /// </summary>
        public void SyncState()
        {
        }

        public void OnConfigurationChanged(Android.Content.Res.Configuration newConfig)
        {
        }

        public bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item != null && item.ItemId == global::Android.Resource.Id.Home && DrawerIndicatorEnabled)
            {
                Toggle();
                return true;
            }
            return false;
        }

        public virtual void OnDrawerClosed(Android.Views.View drawerView) => DrawerClosed?.Invoke(this, new ActionBarDrawerEventArgs(drawerView));

        public virtual void OnDrawerOpened(Android.Views.View drawerView) => DrawerOpened?.Invoke(this, new ActionBarDrawerEventArgs(drawerView));

        public virtual void OnDrawerSlide(Android.Views.View drawerView, float slideOffset) => DrawerSlide?.Invoke(this, new Android.Support.V4.Widget.DrawerLayout.DrawerSlideEventArgs(drawerView, slideOffset));

        public virtual void OnDrawerStateChanged(int newState) => DrawerStateChanged?.Invoke(this, new Android.Support.V4.Widget.DrawerLayout.DrawerStateChangedEventArgs(newState));
    }
}

namespace Android.Support.V7.Widget
{
    /// <summary>A toolbar: title, navigation button and menu.</summary>
    public class Toolbar : ViewGroup
    {
        readonly Android.Views.Menu _menu = new Android.Views.Menu();
        Android.Support.V7.App.ActionBar _actionBar;

        public Toolbar(Context context) : base(context)
        {
        }

        public Toolbar(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public Toolbar(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        protected Toolbar(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        internal Android.Support.V7.App.ActionBar AsActionBar => _actionBar ?? (_actionBar = new ToolbarActionBar(this));

        public string Title { get; set; }

        public Java.Lang.ICharSequence TitleFormatted
        {
            get => Title == null ? null : new Java.Lang.String(Title);
            set => Title = value?.ToString();
        }

        public string Subtitle { get; set; }

        public IMenu Menu => _menu;

        public Android.Graphics.Drawables.Drawable NavigationIcon { get; set; }

        public string NavigationContentDescription { get; set; }

        public event EventHandler<NavigationClickEventArgs> NavigationClick;

        public event EventHandler<MenuItemClickEventArgs> MenuItemClick;

        public void SetTitle(int resId) => Title = Resources.GetString(resId);

        public void SetTitleTextColor(Color color)
        {
        }

        public void SetSubtitleTextColor(Color color)
        {
        }

        public void SetNavigationIcon(int resId) => NavigationIcon = new Android.Graphics.Drawables.Drawable { ResourceId = resId };

        /// <summary>
        /// This stub adds to the listeners already set, so earlier listeners keep firing. A null
        /// listener here throws when the button is clicked. The support library replaces the single
        /// listener, and null clears it.
        /// </summary>
        public void SetNavigationOnClickListener(Android.Views.View.IOnClickListener listener) => NavigationClick += (s, e) => listener.OnClick(this);

        public void SetContentInsetsAbsolute(int contentInsetLeft, int contentInsetRight)
        {
        }

        public void InflateMenu(int resId) => new MenuInflater(Context).Inflate(resId, _menu);

        /// <summary>The user presses the navigation (home) button.</summary>
        public void ClickNavigation() => NavigationClick?.Invoke(this, new NavigationClickEventArgs());

        /// <summary>The user picks a menu item.</summary>
        public bool ClickMenuItem(IMenuItem item)
        {
            var args = new MenuItemClickEventArgs(true, item);
            MenuItemClick?.Invoke(this, args);
            return args.Handled;
        }

        public class NavigationClickEventArgs : EventArgs
        {
        }

        public class MenuItemClickEventArgs : EventArgs
        {
            public MenuItemClickEventArgs(bool handled, IMenuItem item)
            {
                Handled = handled;
                Item = item;
            }

            public bool Handled { get; set; }

            public IMenuItem Item { get; }
        }

        public new class LayoutParams : Android.Support.V7.App.ActionBarLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height)
            {
            }
        }

        sealed class ToolbarActionBar : Android.Support.V7.App.ActionBar
        {
            /// <summary>
            /// This stub ignores the toolbar, so a title set on SupportActionBar never reaches the
            /// toolbar. In the support library, the toolbar's action bar forwards titles and
            /// display options to the toolbar itself.
            /// </summary>
            public ToolbarActionBar(Toolbar toolbar)
            {
            }
        }
    }

    public class CardView : FrameLayout
    {
        public CardView(Context context) : base(context)
        {
        }

        public CardView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        protected CardView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public float CardElevation { get; set; }

        public float Radius { get; set; }

        /// <summary>
        /// This stub replaces the whole view background. The support library recolours only the
        /// card's rounded background and keeps its corners and shadow.
        /// </summary>
        public void SetCardBackgroundColor(Color color) => SetBackgroundColor(color);
    }

    public class AppCompatTextView : TextView
    {
        public AppCompatTextView(Context context) : base(context)
        {
        }

        public AppCompatTextView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public AppCompatTextView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        protected AppCompatTextView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }
    }

    public class AppCompatEditText : EditText
    {
        public AppCompatEditText(Context context) : base(context)
        {
        }

        public AppCompatEditText(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        protected AppCompatEditText(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }
    }

    public class AppCompatButton : Button
    {
        public AppCompatButton(Context context) : base(context)
        {
        }

        public AppCompatButton(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }

    public class AppCompatImageView : ImageView
    {
        public AppCompatImageView(Context context) : base(context)
        {
        }

        public AppCompatImageView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public AppCompatImageView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        protected AppCompatImageView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }
    }

    public class AppCompatImageButton : ImageButton
    {
        public AppCompatImageButton(Context context) : base(context)
        {
        }

        public AppCompatImageButton(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }

    public class AppCompatSpinner : Spinner
    {
        public AppCompatSpinner(Context context) : base(context)
        {
        }

        public AppCompatSpinner(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }

    public class AppCompatCheckBox : CheckBox
    {
        public AppCompatCheckBox(Context context) : base(context)
        {
        }

        public AppCompatCheckBox(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }

    public class SwitchCompat : CompoundButton
    {
        public SwitchCompat(Context context) : base(context)
        {
        }

        public SwitchCompat(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public SwitchCompat(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        protected SwitchCompat(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public string TextOn { get; set; }

        public string TextOff { get; set; }
    }

    /// <summary>A search box: it keeps its query and tells its listeners.</summary>
    public class SearchView : LinearLayout
    {
        string _query = string.Empty;

        public SearchView(Context context) : base(context)
        {
        }

        public SearchView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        protected SearchView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public string Query => _query;

        public string QueryHint { get; set; }

        public bool Iconified { get; set; } = true;

        public bool SubmitButtonEnabled { get; set; }

        public int MaxWidth { get; set; }

        public event EventHandler<QueryTextChangeEventArgs> QueryTextChange;

        public event EventHandler<QueryTextSubmitEventArgs> QueryTextSubmit;

        public event EventHandler<CloseEventArgs> Close;

        public void SetIconifiedByDefault(bool iconified) => Iconified = iconified;

        public void SetQuery(string query, bool submit)
        {
            _query = query ?? string.Empty;
            QueryTextChange?.Invoke(this, new QueryTextChangeEventArgs(false, _query));
            if (submit)
            {
                // This stub submits even when the query is empty. The support library's SetQuery
                // only submits a non-empty query.
                QueryTextSubmit?.Invoke(this, new QueryTextSubmitEventArgs(false, _query));
            }
        }

        public void CloseSearch() => Close?.Invoke(this, new CloseEventArgs(false));

        public class QueryTextChangeEventArgs : EventArgs
        {
            public QueryTextChangeEventArgs(bool handled, string newText)
            {
                Handled = handled;
                NewText = newText;
            }

            public bool Handled { get; set; }

            public string NewText { get; }
        }

        public class QueryTextSubmitEventArgs : EventArgs
        {
            public QueryTextSubmitEventArgs(bool handled, string query)
            {
                Handled = handled;
                Query = query;
            }

            public bool Handled { get; set; }

            public string Query { get; }
        }

        public class CloseEventArgs : EventArgs
        {
            public CloseEventArgs(bool handled)
            {
                Handled = handled;
            }

            public bool Handled { get; set; }
        }
    }

    /// <summary>A list that builds a row (view holder) for each item of its adapter.</summary>
    public class RecyclerView : ViewGroup
    {
        public const int NoPosition = -1;
        public const long NoId = -1;
        public const int Horizontal = 0;
        public const int Vertical = 1;
        public const int ScrollStateIdle = 0;

        Adapter _adapter;
        LayoutManager _layoutManager;
        readonly List<ViewHolder> _holders = new List<ViewHolder>();
        readonly List<ItemDecoration> _decorations = new List<ItemDecoration>();
        readonly List<OnScrollListener> _scrollListeners = new List<OnScrollListener>();
        readonly List<IOnItemTouchListener> _touchListeners = new List<IOnItemTouchListener>();

        public RecyclerView(Context context) : base(context)
        {
        }

        public RecyclerView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public RecyclerView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
        }

        protected RecyclerView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public bool HasFixedSize { get; set; }

        public ItemAnimator ItemAnimatorValue { get; private set; }

        public virtual void SetAdapter(Adapter adapter)
        {
            if (adapter != _adapter)
            {
                // As on Android, another adapter's rows are not reused: the new adapter makes its own holders.
                foreach (var holder in _holders)
                {
                    _adapter?.OnViewRecycled(holder);
                }
                _holders.Clear();
                RemoveAllViews();
            }
            // This stub never calls OnDetachedFromRecyclerView on the adapter being replaced. The
            // support library does.
            _adapter?.Detach(this);
            _adapter = adapter;
            _adapter?.Attach(this);
            _adapter?.OnAttachedToRecyclerView(this);
            Rebuild();
        }

        /// <summary>
        /// This stub ignores removeAndRecycleExistingViews and always drops the old rows. With
        /// false, the support library keeps the existing views for the new adapter to reuse.
        /// </summary>
        public virtual void SwapAdapter(Adapter adapter, bool removeAndRecycleExistingViews) => SetAdapter(adapter);

        public virtual Adapter GetAdapter() => _adapter;

        public virtual void SetLayoutManager(LayoutManager layout)
        {
            _layoutManager = layout;
            if (layout != null)
            {
                layout.RecyclerView = this;
            }
        }

        public virtual LayoutManager GetLayoutManager() => _layoutManager;

        public void SetHasFixedSize(bool hasFixedSize) => HasFixedSize = hasFixedSize;

        public void SetItemAnimator(ItemAnimator animator) => ItemAnimatorValue = animator;

        /// <summary>
        /// This stub only stores decorations and never asks them for offsets or has them draw. The
        /// support library calls GetItemOffsets during layout and OnDraw when drawing.
        /// </summary>
        public void AddItemDecoration(ItemDecoration decor) => _decorations.Add(decor);

        public void RemoveItemDecoration(ItemDecoration decor) => _decorations.Remove(decor);

        public int ItemDecorationCount => _decorations.Count;

        public ItemDecoration GetItemDecorationAt(int index) => _decorations[index];

        public void AddOnScrollListener(OnScrollListener listener) => _scrollListeners.Add(listener);

        public void RemoveOnScrollListener(OnScrollListener listener) => _scrollListeners.Remove(listener);

        public void ClearOnScrollListeners() => _scrollListeners.Clear();

        /// <summary>
        /// This stub never consults touch listeners. The support library passes every touch event
        /// to them.
        /// </summary>
        public void AddOnItemTouchListener(IOnItemTouchListener listener) => _touchListeners.Add(listener);

        public void RemoveOnItemTouchListener(IOnItemTouchListener listener) => _touchListeners.Remove(listener);

        public event EventHandler<ScrollEventArgs> ScrollChange;

        public void ScrollToPosition(int position)
        {
            _layoutManager?.ScrollToPosition(position);
            foreach (var listener in _scrollListeners.ToList())
            {
                listener.OnScrolled(this, 0, 0);
            }
            ScrollChange?.Invoke(this, new ScrollEventArgs(0, 0));
        }

        /// <summary>
        /// This stub jumps straight to the position. The support library animates the scroll.
        /// </summary>
        public void SmoothScrollToPosition(int position) => ScrollToPosition(position);

        public ViewHolder FindViewHolderForAdapterPosition(int position) => _holders.FirstOrDefault(h => h.AdapterPosition == position);

        public ViewHolder FindViewHolderForLayoutPosition(int position) => FindViewHolderForAdapterPosition(position);

        public ViewHolder FindViewHolderForItemId(long id) => _holders.FirstOrDefault(h => h.ItemId == id);

        public ViewHolder GetChildViewHolder(Android.Views.View child) => _holders.FirstOrDefault(h => h.ItemView == child);

        public ViewHolder FindContainingViewHolder(Android.Views.View view)
        {
            for (var v = view; v != null; v = v.Parent as Android.Views.View)
            {
                var holder = GetChildViewHolder(v);
                if (holder != null)
                {
                    return holder;
                }
            }
            return null;
        }

        public int GetChildAdapterPosition(Android.Views.View child) => GetChildViewHolder(child)?.AdapterPosition ?? NoPosition;

        public int GetChildLayoutPosition(Android.Views.View child) => GetChildAdapterPosition(child);

        /// <summary>The rows currently built, in order.</summary>
        public IReadOnlyList<ViewHolder> ViewHolders => _holders.ToList();

        /// <summary>Builds the rows again from the adapter, reusing holders of the same view type.</summary>
        internal void Rebuild()
        {
            var old = _holders.ToList();
            foreach (var holder in old)
            {
                _adapter?.OnViewRecycled(holder);
            }
            _holders.Clear();
            RemoveAllViews();
            if (_adapter == null)
            {
                return;
            }
            var count = _adapter.ItemCount;
            for (var position = 0; position < count; position++)
            {
                var type = _adapter.GetItemViewType(position);
                var holder = old.FirstOrDefault(h => h.ItemViewType == type && h.IsRecyclable);
                if (holder != null)
                {
                    old.Remove(holder);
                }
                else
                {
                    holder = _adapter.OnCreateViewHolder(this, type);
                    holder.ItemViewType = type;
                }
                holder.Position = position;
                holder.ItemId = _adapter.HasStableIds ? _adapter.GetItemId(position) : NoId;
                holder.Owner = this;
                _adapter.OnBindViewHolder(holder, position, new List<Java.Lang.Object>());
                if (holder.ItemView.Parent is ViewGroup parent)
                {
                    parent.RemoveView(holder.ItemView);
                }
                _holders.Add(holder);
                AddView(holder.ItemView);
                _adapter.OnViewAttachedToWindow(holder);
            }
        }

        internal void RebindRange(int start, int count)
        {
            foreach (var holder in _holders.Where(h => h.Position >= start && h.Position < start + count).ToList())
            {
                if (_adapter.GetItemViewType(holder.Position) != holder.ItemViewType)
                {
                    Rebuild();
                    return;
                }
                _adapter.OnBindViewHolder(holder, holder.Position, new List<Java.Lang.Object>());
            }
        }

        public abstract class Adapter : Java.Lang.Object
        {
            readonly List<RecyclerView> _views = new List<RecyclerView>();
            readonly List<AdapterDataObserver> _observers = new List<AdapterDataObserver>();

            protected Adapter()
            {
            }

            protected Adapter(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
            {
            }

            public abstract int ItemCount { get; }

            public bool HasStableIds { get; set; }

            internal void Attach(RecyclerView view) => _views.Add(view);

            internal void Detach(RecyclerView view) => _views.Remove(view);

            public abstract ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType);

            public abstract void OnBindViewHolder(ViewHolder holder, int position);

            public virtual void OnBindViewHolder(ViewHolder holder, int position, IList<Java.Lang.Object> payloads) => OnBindViewHolder(holder, position);

            public virtual int GetItemViewType(int position) => 0;

            public virtual long GetItemId(int position) => NoId;

            public virtual void OnViewRecycled(Java.Lang.Object holder)
            {
            }

            public virtual void OnViewAttachedToWindow(Java.Lang.Object holder)
            {
            }

            public virtual void OnViewDetachedFromWindow(Java.Lang.Object holder)
            {
            }

            public virtual void OnAttachedToRecyclerView(RecyclerView recyclerView)
            {
            }

            public virtual void OnDetachedFromRecyclerView(RecyclerView recyclerView)
            {
            }

            public void SetHasStableIds(bool hasStableIds) => HasStableIds = hasStableIds;

            public void RegisterAdapterDataObserver(AdapterDataObserver observer) => _observers.Add(observer);

            public void UnregisterAdapterDataObserver(AdapterDataObserver observer) => _observers.Remove(observer);

            void Changed()
            {
                foreach (var view in _views.ToList())
                {
                    view.Rebuild();
                }
                foreach (var observer in _observers.ToList())
                {
                    observer.OnChanged();
                }
            }

            public void NotifyDataSetChanged() => Changed();

            public void NotifyItemChanged(int position)
            {
                foreach (var view in _views.ToList())
                {
                    view.RebindRange(position, 1);
                }
                foreach (var observer in _observers.ToList())
                {
                    observer.OnItemRangeChanged(position, 1);
                }
            }

            /// <summary>
            /// This stub drops the payload, so OnBindViewHolder always receives an empty payload
            /// list. The support library passes the payload through.
            /// </summary>
            public void NotifyItemChanged(int position, Java.Lang.Object payload) => NotifyItemChanged(position);

            public void NotifyItemRangeChanged(int positionStart, int itemCount)
            {
                foreach (var view in _views.ToList())
                {
                    view.RebindRange(positionStart, itemCount);
                }
                foreach (var observer in _observers.ToList())
                {
                    observer.OnItemRangeChanged(positionStart, itemCount);
                }
            }

            /// <summary>
            /// In this stub, inserts, removals and moves rebuild every row and tell observers
            /// OnChanged. The support library calls the matching range callbacks, such as
            /// OnItemRangeInserted.
            /// </summary>
            public void NotifyItemInserted(int position) => Changed();

            public void NotifyItemRangeInserted(int positionStart, int itemCount) => Changed();

            public void NotifyItemRemoved(int position) => Changed();

            public void NotifyItemRangeRemoved(int positionStart, int itemCount) => Changed();

            public void NotifyItemMoved(int fromPosition, int toPosition) => Changed();
        }

        public abstract class AdapterDataObserver : Java.Lang.Object
        {
            public virtual void OnChanged()
            {
            }

            public virtual void OnItemRangeChanged(int positionStart, int itemCount)
            {
            }

            public virtual void OnItemRangeInserted(int positionStart, int itemCount)
            {
            }

            public virtual void OnItemRangeRemoved(int positionStart, int itemCount)
            {
            }
        }

        public abstract class ViewHolder : Java.Lang.Object
        {
            bool _recyclable = true;

            protected ViewHolder(Android.Views.View itemView)
            {
                ItemView = itemView ?? throw new Java.Lang.IllegalArgumentException("itemView may not be null");
            }

            protected ViewHolder(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
            {
            }

            public Android.Views.View ItemView { get; set; }

            internal int Position { get; set; } = NoPosition;

            internal RecyclerView Owner { get; set; }

            public int AdapterPosition => Position;

            public int LayoutPosition => Position;

            public int OldPosition => NoPosition;

            public int ItemViewType { get; internal set; }

            public long ItemId { get; internal set; } = NoId;

            public bool IsRecyclable
            {
                get => _recyclable;
                set => _recyclable = value;
            }

            public void SetIsRecyclable(bool recyclable) => _recyclable = recyclable;
        }

        public abstract class LayoutManager : Java.Lang.Object
        {
            internal RecyclerView RecyclerView { get; set; }

            public int FirstVisiblePosition { get; protected set; }

            public virtual void ScrollToPosition(int position) => FirstVisiblePosition = position;

            public int ItemCount => RecyclerView?.GetAdapter()?.ItemCount ?? 0;

            public int ChildCount => RecyclerView?.ChildCount ?? 0;

            public Android.Views.View GetChildAt(int index) => RecyclerView?.GetChildAt(index);

            public Android.Views.View FindViewByPosition(int position) => RecyclerView?.FindViewHolderForAdapterPosition(position)?.ItemView;

            /// <summary>
            /// The base layout manager scrolls vertically in this stub. In the support library, the
            /// base class returns false for both directions.
            /// </summary>
            public virtual bool CanScrollVertically() => true;

            public virtual bool CanScrollHorizontally() => false;

            public bool AutoMeasureEnabled { get; set; } = true;
        }

        public abstract class ItemDecoration : Java.Lang.Object
        {
            public virtual void GetItemOffsets(Rect outRect, Android.Views.View view, RecyclerView parent, State state)
            {
            }

            public virtual void OnDraw(Canvas c, RecyclerView parent, State state)
            {
            }
        }

        public class State : Java.Lang.Object
        {
            public int ItemCount { get; set; }
        }

        public abstract class ItemAnimator : Java.Lang.Object
        {
        }

        public abstract class OnScrollListener : Java.Lang.Object
        {
            public virtual void OnScrolled(RecyclerView recyclerView, int dx, int dy)
            {
            }

            public virtual void OnScrollStateChanged(RecyclerView recyclerView, int newState)
            {
            }
        }

        public interface IOnItemTouchListener : IJavaObject
        {
            bool OnInterceptTouchEvent(RecyclerView rv, MotionEvent e);

            void OnRequestDisallowInterceptTouchEvent(bool disallowIntercept);

            void OnTouchEvent(RecyclerView rv, MotionEvent e);
        }

        public class SimpleOnItemTouchListener : Java.Lang.Object, IOnItemTouchListener
        {
            public virtual bool OnInterceptTouchEvent(RecyclerView rv, MotionEvent e) => false;

            public virtual void OnRequestDisallowInterceptTouchEvent(bool disallowIntercept)
            {
            }

            public virtual void OnTouchEvent(RecyclerView rv, MotionEvent e)
            {
            }
        }

        public class ScrollEventArgs : EventArgs
        {
            public ScrollEventArgs(int dx, int dy)
            {
                Dx = dx;
                Dy = dy;
            }

            public int Dx { get; }

            public int Dy { get; }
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

    public class LinearLayoutManager : RecyclerView.LayoutManager
    {
        public const int Horizontal = 0;
        public const int Vertical = 1;

        public LinearLayoutManager(Context context) : this(context, Vertical, false)
        {
        }

        public LinearLayoutManager(Context context, int orientation, bool reverseLayout)
        {
            // This stub accepts any orientation value. The support library throws
            // IllegalArgumentException for anything other than Horizontal or Vertical.
            Orientation = orientation;
            ReverseLayout = reverseLayout;
        }

        public int Orientation { get; set; }

        public bool ReverseLayout { get; set; }

        public bool StackFromEnd { get; set; }

        public int FindFirstVisibleItemPosition() => ItemCount == 0 ? RecyclerView.NoPosition : FirstVisiblePosition;

        public int FindFirstCompletelyVisibleItemPosition() => FindFirstVisibleItemPosition();

        /// <summary>
        /// Both last-position methods always give the last item, whatever the scroll position. The
        /// support library reports the last item actually on screen.
        /// </summary>
        public int FindLastVisibleItemPosition() => ItemCount - 1;

        public int FindLastCompletelyVisibleItemPosition() => ItemCount - 1;

        public void ScrollToPositionWithOffset(int position, int offset) => ScrollToPosition(position);

        public override bool CanScrollVertically() => Orientation == Vertical;

        public override bool CanScrollHorizontally() => Orientation == Horizontal;
    }

    public class GridLayoutManager : LinearLayoutManager
    {
        public GridLayoutManager(Context context, int spanCount) : base(context)
        {
            // This stub accepts a span count below 1. The support library throws
            // IllegalArgumentException for it.
            SpanCount = spanCount;
        }

        public GridLayoutManager(Context context, int spanCount, int orientation, bool reverseLayout) : base(context, orientation, reverseLayout)
        {
            SpanCount = spanCount;
        }

        public int SpanCount { get; set; }
    }

    public class DividerItemDecoration : RecyclerView.ItemDecoration
    {
        public const int Horizontal = 0;
        public const int Vertical = 1;

        /// <summary>
        /// This stub ignores the orientation and drawable and never draws a divider. The support
        /// library draws dividers between rows and rejects an invalid orientation or a null
        /// drawable.
        /// </summary>
        public DividerItemDecoration(Context context, int orientation)
        {
        }

        public void SetDrawable(Android.Graphics.Drawables.Drawable drawable)
        {
        }
    }

    public class DefaultItemAnimator : RecyclerView.ItemAnimator
    {
    }
}

namespace Android.Support.V7.Widget.Helper
{
    /// <summary>Swipe and drag of rows: the host example swipes a row with Swipe and drags one past its neighbour with Move.</summary>
    public class ItemTouchHelper : Android.Support.V7.Widget.RecyclerView.ItemDecoration
    {
        public const int Left = 4;
        public const int Right = 8;
        public const int Up = 1;
        public const int Down = 2;
        public const int Start = 16;
        public const int End = 32;

        readonly Callback _callback;
        Android.Support.V7.Widget.RecyclerView _view;

        public ItemTouchHelper(Callback callback)
        {
            _callback = callback;
        }

        /// <summary>Attached, it is one of the list's item decorations, as Android's is.</summary>
        public void AttachToRecyclerView(Android.Support.V7.Widget.RecyclerView recyclerView)
        {
            _view?.RemoveItemDecoration(this);
            _view = recyclerView;
            _view?.AddItemDecoration(this);
        }

        /// <summary>
        /// Swipe and Move call the callback without checking GetMovementFlags,
        /// IsItemViewSwipeEnabled or IsLongPressDragEnabled. Directions the callback does not allow
        /// still reach OnSwiped and OnMove.
        /// </summary>
        public void Swipe(int position, int direction)
        {
            var holder = _view?.FindViewHolderForAdapterPosition(position);
            if (holder != null)
            {
                _callback.OnSwiped(holder, direction);
            }
        }

        public void Move(int from, int to)
        {
            var source = _view?.FindViewHolderForAdapterPosition(from);
            var target = _view?.FindViewHolderForAdapterPosition(to);
            if (source != null && target != null)
            {
                // The result of OnMove is ignored here. The support library calls OnMoved when
                // OnMove returns true.
                _callback.OnMove(_view, source, target);
            }
        }

        public abstract class Callback : Java.Lang.Object
        {
            /// <summary>
            /// The packing differs from the support library, which puts swipe flags at bits 8 to
            /// 15, drag flags at bits 16 to 23, and both combined in the low byte. For example,
            /// drag Up (1) and swipe Left (4) give 65540 here but 66565 in the support library.
            /// </summary>
            public static int MakeMovementFlags(int dragFlags, int swipeFlags) => (dragFlags << 16) | swipeFlags;

            public abstract int GetMovementFlags(Android.Support.V7.Widget.RecyclerView recyclerView, Android.Support.V7.Widget.RecyclerView.ViewHolder viewHolder);

            public abstract bool OnMove(Android.Support.V7.Widget.RecyclerView recyclerView, Android.Support.V7.Widget.RecyclerView.ViewHolder viewHolder, Android.Support.V7.Widget.RecyclerView.ViewHolder target);

            public abstract void OnSwiped(Android.Support.V7.Widget.RecyclerView.ViewHolder viewHolder, int direction);

            public virtual bool IsLongPressDragEnabled => true;

            public virtual bool IsItemViewSwipeEnabled => true;
        }

        public abstract class SimpleCallback : Callback
        {
            readonly int _dragDirs;
            readonly int _swipeDirs;

            protected SimpleCallback(int dragDirs, int swipeDirs)
            {
                _dragDirs = dragDirs;
                _swipeDirs = swipeDirs;
            }

            public override int GetMovementFlags(Android.Support.V7.Widget.RecyclerView recyclerView, Android.Support.V7.Widget.RecyclerView.ViewHolder viewHolder) => MakeMovementFlags(_dragDirs, _swipeDirs);
        }
    }
}

namespace Android.Support.V7.App
{
    public class ActionBarLayoutParams : ViewGroup.MarginLayoutParams
    {
        public ActionBarLayoutParams(int width, int height) : base(width, height)
        {
        }
    }
}

namespace Android.Support.V7.Widget
{
    /// <summary>Tooltips of views (kept as the view's content description here).</summary>
    public static class TooltipCompat
    {
        public static void SetTooltipText(Android.Views.View view, string tooltipText)
        {
            // This stub overwrites the view's content description. The support library shows a
            // tooltip and leaves the content description unchanged.
            view.ContentDescription = tooltipText;
        }
    }
}
