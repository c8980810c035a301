// Stand-in for Mono.Android written for this project: windows, key and touch events and menus
// (the layout inflater is in LayoutInflater.cs).
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Runtime;
using Android.Util;

namespace Android.Views
{
    /// <summary>
    /// Imitates the Android view-layer types a window uses: events carry fixed values set when
    /// built, a Window holds a decor frame with the content frame inside and keeps its settings in
    /// one layout-params object, Display reads sizes from the current resources' metrics, and Menu
    /// and MenuItem keep items in a plain list.
    /// </summary>
    public enum Keycode
    {
        Unknown = 0,
        SoftLeft = 1,
        SoftRight = 2,
        Home = 3,
        Back = 4,
        Call = 5,
        Endcall = 6,
        Num0 = 7,
        Num1 = 8,
        Num2 = 9,
        Num3 = 10,
        Num4 = 11,
        Num5 = 12,
        Num6 = 13,
        Num7 = 14,
        Num8 = 15,
        Num9 = 16,
        Star = 17,
        Pound = 18,
        DpadUp = 19,
        DpadDown = 20,
        DpadLeft = 21,
        DpadRight = 22,
        DpadCenter = 23,
        VolumeUp = 24,
        VolumeDown = 25,
        Power = 26,
        Camera = 27,
        Clear = 28,
        A = 29,
        Tab = 61,
        Space = 62,
        Enter = 66,
        Del = 67,
        Menu = 82,
        Search = 84,
        ButtonL1 = 102,
        ButtonR1 = 103,
        Escape = 111,
        F1 = 131,
        F2 = 132,
        F3 = 133,
        F4 = 134,
        F5 = 135,
        F6 = 136,
        F7 = 137,
        F8 = 138,
        F9 = 139,
        F10 = 140,
        F11 = 141,
        F12 = 142,
        BrightnessDown = 220,
        BrightnessUp = 221,
    }

    public enum KeyEventActions
    {
        Down = 0,
        Up = 1,
        Multiple = 2,
    }

    [Flags]
    public enum MetaKeyStates
    {
        None = 0,
        ShiftOn = 1,
        AltOn = 2,
        CtrlOn = 4096,
    }

    public class KeyEvent : Java.Lang.Object
    {
        public KeyEvent(KeyEventActions action, Keycode code)
        {
            Action = action;
            KeyCode = code;
            EventTime = Android.OS.SystemClock.UptimeMillis();
            DownTime = EventTime;
        }

        public KeyEventActions Action { get; }

        public Keycode KeyCode { get; }

        public int RepeatCount { get; set; }

        public long EventTime { get; }

        public long DownTime { get; }

        public MetaKeyStates MetaState { get; set; }

        public int ScanCode { get; set; }

        /// <summary>
        /// Only letters and digits map, from the key code alone: MetaState is ignored, so Shift
        /// never gives a capital and keys such as Space give 0, while the platform looks keys up in
        /// a key character map.
        /// </summary>
        public int UnicodeChar => KeyCode >= Keycode.A && KeyCode < Keycode.A + 26 ? 'a' + (KeyCode - Keycode.A) : KeyCode >= Keycode.Num0 && KeyCode <= Keycode.Num9 ? '0' + (KeyCode - Keycode.Num0) : 0;

        /// <summary>
        /// On the platform IsLongPress reads a long-press flag in the event, not the repeat count.
        /// </summary>
        public bool IsLongPress => RepeatCount > 0;

        public char DisplayLabel => (char)char.ToUpperInvariant((char)UnicodeChar);

        public interface ICallback : IJavaObject
        {
            bool OnKeyDown([GeneratedEnum] Keycode keyCode, KeyEvent e);

            bool OnKeyLongPress([GeneratedEnum] Keycode keyCode, KeyEvent e);

            bool OnKeyMultiple([GeneratedEnum] Keycode keyCode, int count, KeyEvent e);

            bool OnKeyUp([GeneratedEnum] Keycode keyCode, KeyEvent e);
        }
    }

    public enum MotionEventActions
    {
        Down = 0,
        Up = 1,
        Move = 2,
        Cancel = 3,
        Outside = 4,
        PointerDown = 5,
        PointerUp = 6,
        Mask = 255,
    }

    public class MotionEvent : Java.Lang.Object
    {
        readonly float _x;
        readonly float _y;

        MotionEvent(MotionEventActions action, float x, float y, long downTime, long eventTime)
        {
            Action = action;
            _x = x;
            _y = y;
            DownTime = downTime;
            EventTime = eventTime;
        }

        /// <summary>
        /// Every event here has one pointer at one point: metaState is dropped, any pointer or
        /// history index gives the same x and y, RawX equals GetX with no screen offset, and
        /// Recycle does nothing.
        /// </summary>
        public static MotionEvent Obtain(long downTime, long eventTime, MotionEventActions action, float x, float y, MetaKeyStates metaState) => new MotionEvent(action, x, y, downTime, eventTime);

        public MotionEventActions Action { get; }

        public MotionEventActions ActionMasked => Action & MotionEventActions.Mask;

        public long DownTime { get; }

        public long EventTime { get; }

        public int PointerCount => 1;

        public float RawX => _x;

        public float RawY => _y;

        public float GetX() => _x;

        public float GetY() => _y;

        public float GetX(int pointerIndex) => _x;

        public float GetY(int pointerIndex) => _y;

        public float Pressure => 1f;

        public int HistorySize => 0;

        public float GetHistoricalX(int pos) => _x;

        public float GetHistoricalY(int pos) => _y;

        public void Recycle()
        {
        }
    }

    [Flags]
    public enum SoftInput
    {
        StateUnspecified = 0,
        StateUnchanged = 1,
        StateHidden = 2,
        StateAlwaysHidden = 3,
        StateVisible = 4,
        StateAlwaysVisible = 5,
        AdjustUnspecified = 0,
        AdjustResize = 16,
        AdjustPan = 32,
        AdjustNothing = 48,
    }

    [Flags]
    public enum WindowManagerFlags
    {
        AllowLockWhileScreenOn = 1,
        DimBehind = 2,
        NotFocusable = 8,
        NotTouchable = 16,
        KeepScreenOn = 128,
        LayoutInScreen = 256,
        Fullscreen = 1024,
        ForceNotFullscreen = 2048,
        Secure = 8192,
        ShowWhenLocked = 524288,
        DismissKeyguard = 4194304,
        TurnScreenOn = 2097152,
        TranslucentStatus = 67108864,
        TranslucentNavigation = 134217728,
        DrawsSystemBarBackgrounds = int.MinValue,
    }

    public enum WindowFeatures
    {
        OptionsPanel = 0,
        NoTitle = 1,
        Progress = 2,
        ContextMenu = 6,
        ActionBar = 8,
        ActionBarOverlay = 9,
    }

    public class WindowManagerLayoutParams : ViewGroup.LayoutParams
    {
        public WindowManagerLayoutParams() : base(MatchParent, MatchParent)
        {
        }

        public WindowManagerFlags Flags { get; set; }

        public SoftInput SoftInputMode { get; set; }

        public float ScreenBrightness { get; set; } = -1f;

        public float DimAmount { get; set; }

        public GravityFlags Gravity { get; set; }

        public int X { get; set; }

        public int Y { get; set; }

        /// <summary>
        /// Copies only five fields; Gravity, X, Y and DimAmount keep their values, unlike the
        /// platform's CopyFrom, which copies those too.
        /// </summary>
        public void CopyFrom(WindowManagerLayoutParams o)
        {
            Flags = o.Flags;
            SoftInputMode = o.SoftInputMode;
            ScreenBrightness = o.ScreenBrightness;
            Width = o.Width;
            Height = o.Height;
        }
    }

    /// <summary>
    /// The window of an activity or dialog: its decor view holds the content parent
    /// (android.R.id.content), which holds the content view.
    /// </summary>
    public class Window : Java.Lang.Object
    {
        readonly Context _context;
        readonly ViewGroup _decor;
        readonly ViewGroup _contentParent;
        WindowManagerLayoutParams _attributes = new WindowManagerLayoutParams();

        public Window(Context context)
        {
            _context = context;
            _decor = new Android.Widget.FrameLayout(context);
            _contentParent = new Android.Widget.FrameLayout(context) { Id = Android.Resource.Id.Content };
            _decor.AddView(_contentParent);
        }

        public Context Context => _context;

        public View DecorView => _decor;

        public View CurrentFocus => _decor.FindFocus();

        public WindowManagerLayoutParams Attributes
        {
            get => _attributes;
            // Stores the given object itself, so later changes to it change this window; the
            // platform's Window copies the values into its own attributes.
            set => _attributes = value;
        }

        public Android.Graphics.Color StatusBarColor { get; set; }

        public Android.Graphics.Color NavigationBarColor { get; set; }

        public IWindowManager WindowManager => (IWindowManager)_context.GetSystemService(Context.WindowService);

        internal void SetContentView(View view)
        {
            _contentParent.RemoveAllViews();
            if (view != null)
            {
                if (view.Parent is ViewGroup old)
                {
                    old.RemoveView(view);
                }
                _contentParent.AddView(view);
            }
        }

        public void SetSoftInputMode([GeneratedEnum] SoftInput mode) => _attributes.SoftInputMode = mode;

        public void AddFlags([GeneratedEnum] WindowManagerFlags flags) => _attributes.Flags |= flags;

        public void ClearFlags([GeneratedEnum] WindowManagerFlags flags) => _attributes.Flags &= ~flags;

        public void SetFlags([GeneratedEnum] WindowManagerFlags flags, [GeneratedEnum] WindowManagerFlags mask) => _attributes.Flags = (_attributes.Flags & ~mask) | (flags & mask);

        public void SetLayout(int width, int height)
        {
            _attributes.Width = width;
            _attributes.Height = height;
        }

        public void SetGravity([GeneratedEnum] GravityFlags gravity) => _attributes.Gravity = gravity;

        public void SetBackgroundDrawable(Android.Graphics.Drawables.Drawable drawable)
        {
        }

        public void SetBackgroundDrawableResource(int resId)
        {
        }

        public void SetStatusBarColor(Android.Graphics.Color color) => StatusBarColor = color;

        public void SetTitle(Java.Lang.ICharSequence title)
        {
        }

        /// <summary>
        /// Always true and never throws, where the platform can refuse a feature or throw once
        /// content has been added.
        /// </summary>
        public bool RequestFeature(WindowFeatures featureId) => true;

        public View FindViewById(int id) => _decor.FindViewById(id);

        public T FindViewById<T>(int id) where T : View => _decor.FindViewById<T>(id);

        public interface ICallback : IJavaObject
        {
            bool DispatchKeyEvent(KeyEvent e);

            bool DispatchTouchEvent(MotionEvent e);

            void OnAttachedToWindow();

            void OnDetachedFromWindow();

            void OnWindowFocusChanged(bool hasFocus);

            void OnContentChanged();
        }
    }

    public interface IWindowManager : IViewManager
    {
        Display DefaultDisplay { get; }
    }

    public class Display : Java.Lang.Object
    {
        public int Width => Metrics.WidthPixels;

        public int Height => Metrics.HeightPixels;

        public SurfaceOrientation Rotation { get; set; }

        internal static DisplayMetrics Metrics => Android.App.ActivityThread.Current.Resources.DisplayMetrics;

        public void GetMetrics(DisplayMetrics outMetrics) => outMetrics.CopyFrom(Metrics);

        /// <summary>
        /// GetRealMetrics and GetRealSize give the same numbers as GetMetrics and GetSize here,
        /// while on the platform they include the area of the system decorations.
        /// </summary>
        public void GetRealMetrics(DisplayMetrics outMetrics) => outMetrics.CopyFrom(Metrics);

        public void GetSize(Android.Graphics.Point outSize)
        {
            outSize.X = Metrics.WidthPixels;
            outSize.Y = Metrics.HeightPixels;
        }

        public void GetRealSize(Android.Graphics.Point outSize) => GetSize(outSize);
    }

    public enum SurfaceOrientation
    {
        Rotation0 = 0,
        Rotation90 = 1,
        Rotation180 = 2,
        Rotation270 = 3,
    }

    internal sealed class WindowManagerImpl : Java.Lang.Object, IWindowManager
    {
        readonly List<View> _views = new List<View>();

        public Display DefaultDisplay { get; } = new Display();

        /// <summary>
        /// Only records the view and sets its layout params: no window is shown, and adding a view
        /// twice or removing an unknown one raises no error, whereas the platform throws in both
        /// cases.
        /// </summary>
        public void AddView(View view, ViewGroup.LayoutParams @params)
        {
            view.LayoutParameters = @params;
            _views.Add(view);
        }

        public void RemoveView(View view) => _views.Remove(view);

        public void UpdateViewLayout(View view, ViewGroup.LayoutParams @params) => view.LayoutParameters = @params;
    }

    #region Menus

    public interface IMenuItem : IJavaObject
    {
        int ItemId { get; }

        int GroupId { get; }

        int Order { get; }

        bool IsVisible { get; }

        bool IsEnabled { get; }

        bool IsChecked { get; }

        bool IsCheckable { get; }

        Java.Lang.ICharSequence TitleFormatted { get; }

        View ActionView { get; }

        ISubMenu SubMenu { get; }

        bool HasSubMenu { get; }

        IMenuItem SetVisible(bool visible);

        IMenuItem SetEnabled(bool enabled);

        IMenuItem SetChecked(bool @checked);

        IMenuItem SetCheckable(bool checkable);

        IMenuItem SetTitle(Java.Lang.ICharSequence title);

        IMenuItem SetTitle(int title);

        IMenuItem SetIcon(int iconRes);

        IMenuItem SetIcon(Android.Graphics.Drawables.Drawable icon);

        IMenuItem SetActionView(View view);

        IMenuItem SetShowAsActionFlags([GeneratedEnum] ShowAsAction actionEnum);

        void SetShowAsAction([GeneratedEnum] ShowAsAction actionEnum);
    }

    public static class IMenuItemExtensions
    {
        public static IMenuItem SetTitle(this IMenuItem item, string title) => item.SetTitle(new Java.Lang.String(title));
    }

    [Flags]
    public enum ShowAsAction
    {
        Never = 0,
        IfRoom = 1,
        Always = 2,
        WithText = 4,
        CollapseActionView = 8,
    }

    public interface IMenu : IJavaObject
    {
        int Size();

        bool HasVisibleItems { get; }

        IMenuItem GetItem(int index);

        IMenuItem FindItem(int id);

        IMenuItem Add(Java.Lang.ICharSequence title);

        IMenuItem Add(int titleRes);

        IMenuItem Add(int groupId, int itemId, int order, Java.Lang.ICharSequence title);

        IMenuItem Add(int groupId, int itemId, int order, int titleRes);

        ISubMenu AddSubMenu(Java.Lang.ICharSequence title);

        void RemoveItem(int id);

        void RemoveGroup(int groupId);

        void Clear();

        void SetGroupVisible(int group, bool visible);

        void SetGroupEnabled(int group, bool enabled);

        void Close();
    }

    public static class IMenuExtensions
    {
        public static IMenuItem Add(this IMenu menu, string title) => menu.Add(new Java.Lang.String(title));

        public static IMenuItem Add(this IMenu menu, int groupId, int itemId, int order, string title) => menu.Add(groupId, itemId, order, new Java.Lang.String(title));
    }

    public interface ISubMenu : IMenu
    {
        IMenuItem Item { get; }
    }

    public interface IContextMenu : IMenu
    {
        IContextMenu SetHeaderTitle(Java.Lang.ICharSequence title);

        IContextMenu SetHeaderTitle(int titleRes);
    }

    /// <summary>A menu: items kept in order; selecting one is up to the host example.</summary>
    public class Menu : Java.Lang.Object, IContextMenu, ISubMenu
    {
        public const int None = 0;
        public const int First = 1;

        readonly List<MenuItem> _items = new List<MenuItem>();

        public Menu()
        {
        }

        internal Menu(MenuItem owner)
        {
            Item = owner;
        }

        public IMenuItem Item { get; }

        public string HeaderTitle { get; private set; }

        /// <summary>The menu resources inflated into this menu.</summary>
        public List<int> InflatedFrom { get; } = new List<int>();

        public int Size() => _items.Count;

        public bool HasVisibleItems => _items.Any(i => i.IsVisible);

        public IMenuItem GetItem(int index) => _items[index];

        public IMenuItem FindItem(int id)
        {
            foreach (var item in _items)
            {
                if (item.ItemId == id)
                {
                    return item;
                }
                var found = item.SubMenu?.FindItem(id);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        public IMenuItem Add(Java.Lang.ICharSequence title) => Add(0, 0, 0, title);

        public IMenuItem Add(int titleRes) => Add(0, 0, 0, titleRes);

        /// <summary>
        /// Items stay in the order they were added; Order is stored but never sorts them, unlike
        /// the platform menu, which orders items by it.
        /// </summary>
        public IMenuItem Add(int groupId, int itemId, int order, Java.Lang.ICharSequence title)
        {
            var item = new MenuItem(groupId, itemId, order, title?.ToString());
            _items.Add(item);
            return item;
        }

        public IMenuItem Add(int groupId, int itemId, int order, int titleRes) => Add(groupId, itemId, order, new Java.Lang.String(Android.App.ActivityThread.Current.Resources.GetString(titleRes)));

        public ISubMenu AddSubMenu(Java.Lang.ICharSequence title)
        {
            var item = (MenuItem)Add(title);
            return item.CreateSubMenu();
        }

        /// <summary>
        /// Removes every item with this id, so RemoveItem(0) clears all items added through
        /// Add(title), which all get id 0; the platform removes the first match only.
        /// </summary>
        public void RemoveItem(int id) => _items.RemoveAll(i => i.ItemId == id);

        public void RemoveGroup(int groupId) => _items.RemoveAll(i => i.GroupId == groupId);

        public void Clear() => _items.Clear();

        public void SetGroupVisible(int group, bool visible)
        {
            foreach (var item in _items.Where(i => i.GroupId == group))
            {
                item.SetVisible(visible);
            }
        }

        public void SetGroupEnabled(int group, bool enabled)
        {
            foreach (var item in _items.Where(i => i.GroupId == group))
            {
                item.SetEnabled(enabled);
            }
        }

        public void Close()
        {
        }

        public IContextMenu SetHeaderTitle(Java.Lang.ICharSequence title)
        {
            HeaderTitle = title?.ToString();
            return this;
        }

        public IContextMenu SetHeaderTitle(int titleRes)
        {
            HeaderTitle = Android.App.ActivityThread.Current.Resources.GetString(titleRes);
            return this;
        }
    }

    public class MenuItem : Java.Lang.Object, IMenuItem
    {
        string _title;
        Menu _subMenu;

        public MenuItem(int groupId, int itemId, int order, string title)
        {
            GroupId = groupId;
            ItemId = itemId;
            Order = order;
            _title = title;
        }

        public int ItemId { get; }

        public int GroupId { get; }

        public int Order { get; }

        public bool IsVisible { get; private set; } = true;

        public bool IsEnabled { get; private set; } = true;

        public bool IsChecked { get; private set; }

        public bool IsCheckable { get; private set; }

        public string Title => _title;

        public Java.Lang.ICharSequence TitleFormatted => _title == null ? null : new Java.Lang.String(_title);

        public View ActionView { get; private set; }

        public ISubMenu SubMenu => _subMenu;

        public bool HasSubMenu => _subMenu != null;

        internal ISubMenu CreateSubMenu() => _subMenu = new Menu(this);

        public IMenuItem SetVisible(bool visible)
        {
            IsVisible = visible;
            return this;
        }

        public IMenuItem SetEnabled(bool enabled)
        {
            IsEnabled = enabled;
            return this;
        }

        public IMenuItem SetChecked(bool @checked)
        {
            IsChecked = @checked;
            return this;
        }

        public IMenuItem SetCheckable(bool checkable)
        {
            IsCheckable = checkable;
            return this;
        }

        public IMenuItem SetTitle(Java.Lang.ICharSequence title)
        {
            _title = title?.ToString();
            return this;
        }

        public IMenuItem SetTitle(int title)
        {
            _title = Android.App.ActivityThread.Current.Resources.GetString(title);
            return this;
        }

        public IMenuItem SetIcon(int iconRes) => this;

        public IMenuItem SetIcon(Android.Graphics.Drawables.Drawable icon) => this;

        public IMenuItem SetActionView(View view)
        {
            ActionView = view;
            return this;
        }

        public IMenuItem SetShowAsActionFlags(ShowAsAction actionEnum) => this;

        public void SetShowAsAction(ShowAsAction actionEnum)
        {
        }

        public override string ToString() => _title;
    }

    /// <summary>Menu resources are not on this machine: inflating records the menu resource id only.</summary>
    public class MenuInflater : Java.Lang.Object
    {
        public MenuInflater(Context context)
        {
        }

        public void Inflate(int menuRes, IMenu menu)
        {
            if (menu is Menu concrete)
            {
                concrete.InflatedFrom.Add(menuRes);
            }
        }
    }

    #endregion

    public class ActionMode : Java.Lang.Object
    {
        public void Finish()
        {
        }
    }
}
