// Stand-in for Mono.Android written for this project: android.view.View and ViewGroup. A view
// keeps its id, visibility, enabled state, tag, children and listeners; a click calls its listener.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Util;

namespace Android.Views
{
    public enum ViewStates
    {
        Visible = 0,
        Invisible = 4,
        Gone = 8,
    }

    [Flags]
    public enum GravityFlags
    {
        NoGravity = 0,
        Left = 3,
        Right = 5,
        Top = 48,
        Bottom = 80,
        CenterHorizontal = 1,
        CenterVertical = 16,
        Center = 17,
        Start = 8388611,
        End = 8388613,
        FillHorizontal = 7,
        FillVertical = 112,
        Fill = 119,
    }

    public enum TextAlignment
    {
        Inherit = 0,
        Gravity = 1,
        TextStart = 2,
        TextEnd = 3,
        Center = 4,
        ViewStart = 5,
        ViewEnd = 6,
    }

    public enum LayoutDirection
    {
        Ltr = 0,
        Rtl = 1,
        Inherit = 2,
        Locale = 3,
    }

    public enum FocusSearchDirection
    {
        Backward = 1,
        Forward = 2,
        Left = 17,
        Up = 33,
        Right = 66,
        Down = 130,
    }

    [Flags]
    public enum SystemUiFlags
    {
        Visible = 0,
        LowProfile = 1,
        HideNavigation = 2,
        Fullscreen = 4,
        LayoutStable = 256,
        LayoutHideNavigation = 512,
        LayoutFullscreen = 1024,
        Immersive = 2048,
        ImmersiveSticky = 4096,
    }

    public enum MeasureSpecMode
    {
        Unspecified = 0,
        Exactly = 1073741824,
        AtMost = -2147483648,
    }

    public static class MeasureSpec
    {
        public static int MakeMeasureSpec(int size, MeasureSpecMode mode) => (size & 0x3FFFFFFF) | (int)mode;

        public static int GetSize(int measureSpec) => measureSpec & 0x3FFFFFFF;

        public static MeasureSpecMode GetMode(int measureSpec) => (MeasureSpecMode)(measureSpec & unchecked((int)0xC0000000));
    }

    public interface IViewParent : IJavaObject
    {
        IViewParent Parent { get; }

        void RequestLayout();

        void RequestDisallowInterceptTouchEvent(bool disallowIntercept);
    }

    public interface IContextMenuContextMenuInfo : IJavaObject
    {
    }

    public class View : Java.Lang.Object, Android.Graphics.Drawables.Drawable.ICallback, KeyEvent.ICallback
    {
        public const int NoId = -1;

        readonly Dictionary<int, Java.Lang.Object> _keyedTags = new Dictionary<int, Java.Lang.Object>();
        ViewStates _visibility = ViewStates.Visible;
        bool _enabled = true;
        IOnClickListener _clickListener;
        IOnLongClickListener _longClickListener;
        IOnTouchListener _touchListener;
        IOnFocusChangeListener _focusListener;
        IOnKeyListener _keyListener;
        bool _focused;

        public View(Context context)
        {
            Context = context;
        }

        public View(Context context, IAttributeSet attrs) : this(context)
        {
            ApplyAttributes(attrs);
        }

        public View(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs)
        {
        }

        public View(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : this(context, attrs)
        {
        }

        protected View(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        void ApplyAttributes(IAttributeSet attrs)
        {
            if (attrs == null)
            {
                return;
            }
            Id = attrs.GetAttributeResourceValue(AttributeSet.AndroidNamespace, "id", NoId);
        }

        #region State

        public Context Context { get; private set; }

        public virtual int Id { get; set; } = NoId;

        public virtual ViewStates Visibility
        {
            get => _visibility;
            set
            {
                if (_visibility != value)
                {
                    _visibility = value;
                    OnVisibilityChanged(this, value);
                }
            }
        }

        public virtual bool Enabled
        {
            get => _enabled;
            set => _enabled = value;
        }

        public Java.Lang.Object Tag { get; set; }

        public IViewParent Parent { get; internal set; }

        public virtual ViewGroup.LayoutParams LayoutParameters { get; set; }

        public virtual bool Selected { get; set; }

        public virtual bool Activated { get; set; }

        public virtual bool Clickable { get; set; }

        public virtual bool LongClickable { get; set; }

        public virtual bool Focusable { get; set; }

        public virtual bool FocusableInTouchMode { get; set; }

        public bool IsFocused => _focused;

        public virtual bool HasFocus => _focused;

        /// <summary>
        /// A view with no parent counts as shown here when it and its ancestors are Visible;
        /// Android returns false once the chain ends short of a window.
        /// </summary>
        public bool IsShown
        {
            get
            {
                for (View view = this; view != null; view = view.Parent as View)
                {
                    if (view.Visibility != ViewStates.Visible)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        /// <summary>
        /// Having any parent counts as attached here; Android requires the tree to be in a window,
        /// so a child of an unattached group is not attached there.
        /// </summary>
        public bool IsAttachedToWindow => Parent != null;

        public bool IsLaidOut => true;

        public virtual float Alpha { get; set; } = 1f;

        public float TranslationX { get; set; }

        public float TranslationY { get; set; }

        public float ScaleX { get; set; } = 1f;

        public float ScaleY { get; set; } = 1f;

        public float Rotation { get; set; }

        public float Elevation { get; set; }

        public float GetX() => Left + TranslationX;

        public float GetY() => Top + TranslationY;

        public void SetX(float x) => TranslationX = x - Left;

        public void SetY(float y) => TranslationY = y - Top;

        public int Left { get; set; }

        public int Top { get; set; }

        public int Right { get; set; }

        public int Bottom { get; set; }

        public virtual int Width => Right - Left;

        public virtual int Height => Bottom - Top;

        public int MeasuredWidth { get; private set; }

        public int MeasuredHeight { get; private set; }

        public int PaddingLeft { get; private set; }

        public int PaddingTop { get; private set; }

        public int PaddingRight { get; private set; }

        public int PaddingBottom { get; private set; }

        public int PaddingStart => PaddingLeft;

        public int PaddingEnd => PaddingRight;

        public int MinimumHeight { get; set; }

        public int MinimumWidth { get; set; }

        public int ScrollX { get; set; }

        public int ScrollY { get; set; }

        public virtual Drawable Background { get; set; }

        public virtual Android.Content.Res.ColorStateList BackgroundTintList { get; set; }

        public Color BackgroundColor { get; private set; }

        public Android.Content.Res.Resources Resources => Context?.Resources ?? Android.App.ActivityThread.Current.Resources;

        public View RootView
        {
            get
            {
                View view = this;
                while (view.Parent is View parent)
                {
                    view = parent;
                }
                return view;
            }
        }

        public string ContentDescription { get; set; }

        public Java.Lang.ICharSequence ContentDescriptionFormatted
        {
            get => ContentDescription == null ? null : new Java.Lang.String(ContentDescription);
            set => ContentDescription = value?.ToString();
        }

        public TextAlignment TextAlignment { get; set; }

        public LayoutDirection LayoutDirection { get; set; }

        public int SystemUiVisibility { get; set; }

        public StatusBarVisibility SystemUiVisibilityFlags { get; set; }

        public bool KeepScreenOn { get; set; }

        public bool SoundEffectsEnabled { get; set; } = true;

        public bool HapticFeedbackEnabled { get; set; } = true;

        public bool VerticalScrollBarEnabled { get; set; } = true;

        public bool HorizontalScrollBarEnabled { get; set; } = true;

        public bool NestedScrollingEnabled { get; set; }

        public IViewParent ParentForAccessibility => Parent;

        public ViewTreeObserver ViewTreeObserver { get; } = new ViewTreeObserver();

        /// <summary>
        /// A new main-looper Handler on each call; Android returns the window's handler, or null
        /// when detached.
        /// </summary>
        public Handler Handler => new Handler(Looper.MainLooper);

        /// <summary>
        /// Always null here, attached or not; on Android a view in a window has a token.
        /// </summary>
        public Android.Views.InputMethods.IBinderToken WindowToken => null;

        public Android.Views.InputMethods.IBinderToken ApplicationWindowToken => null;

        public Java.Lang.Object GetTag(int key)
        {
            Java.Lang.Object value;
            _keyedTags.TryGetValue(key, out value);
            return value;
        }

        public void SetTag(int key, Java.Lang.Object tag) => _keyedTags[key] = tag;

        public void SetPadding(int left, int top, int right, int bottom)
        {
            PaddingLeft = left;
            PaddingTop = top;
            PaddingRight = right;
            PaddingBottom = bottom;
        }

        public void SetPaddingRelative(int start, int top, int end, int bottom) => SetPadding(start, top, end, bottom);

        public virtual void SetBackgroundColor(Color color)
        {
            BackgroundColor = color;
            Background = new ColorDrawable(color);
        }

        public virtual void SetBackgroundResource(int resid) => Background = new Drawable { ResourceId = resid };

        public void SetBackgroundDrawable(Drawable background) => Background = background;

        public void SetMinimumHeight(int minHeight) => MinimumHeight = minHeight;

        public void SetMinimumWidth(int minWidth) => MinimumWidth = minWidth;

        public void SetLayerType(LayerType layerType, Paint paint)
        {
        }

        public void SetWillNotDraw(bool willNotDraw)
        {
        }

        public void SetOnTouchListener(IOnTouchListener l) => _touchListener = l;

        public void SetOnFocusChangeListener(IOnFocusChangeListener l) => _focusListener = l;

        public void SetOnKeyListener(IOnKeyListener l) => _keyListener = l;

        public IOnFocusChangeListener OnFocusChangeListener
        {
            get => _focusListener;
            set => _focusListener = value;
        }

        #endregion

        #region Tree

        public T FindViewById<T>(int id) where T : View
        {
            var found = FindViewTraversal(id);
            return found as T ?? (found == null ? null : (found as IJavaObject).JavaCast<T>());
        }

        public View FindViewById(int id) => FindViewTraversal(id);

        public T FindViewWithTag<T>(Java.Lang.Object tag) where T : View => FindViewWithTag(tag) as T;

        /// <summary>
        /// Unlike Android, a null tag is matched too: the first view whose Tag is null is returned,
        /// where Android returns null.
        /// </summary>
        public View FindViewWithTag(Java.Lang.Object tag)
        {
            if (Equals(Tag, tag))
            {
                return this;
            }
            if (this is ViewGroup group)
            {
                foreach (var child in group.Children)
                {
                    var found = child.FindViewWithTag(tag);
                    if (found != null)
                    {
                        return found;
                    }
                }
            }
            return null;
        }

        internal virtual View FindViewTraversal(int id)
        {
            return id != NoId && Id == id ? this : null;
        }

        public bool Post(Action action) => Handler.Post(action);

        public bool Post(Java.Lang.IRunnable action) => Handler.Post(action);

        public bool PostDelayed(Action action, long delayMillis) => Handler.PostDelayed(action, delayMillis);

        public bool PostDelayed(Java.Lang.IRunnable action, long delayMillis) => Handler.PostDelayed(action, delayMillis);

        public bool RemoveCallbacks(Action action)
        {
            Handler.RemoveCallbacks(action);
            return true;
        }

        #endregion

        #region Drawing and layout

        /// <summary>The drawables follow the view's state at once here: nothing to refresh.</summary>
        public void RefreshDrawableState()
        {
        }

        public virtual void Invalidate()
        {
        }

        public void PostInvalidate()
        {
        }

        public virtual void RequestLayout()
        {
        }

        public void ForceLayout()
        {
        }

        public void Measure(int widthMeasureSpec, int heightMeasureSpec) => OnMeasure(widthMeasureSpec, heightMeasureSpec);

        /// <summary>
        /// Takes the spec size in every mode, unlike Android's default, which uses the suggested
        /// minimum size for an Unspecified spec.
        /// </summary>
        protected virtual void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            SetMeasuredDimension(MeasureSpec.GetSize(widthMeasureSpec), MeasureSpec.GetSize(heightMeasureSpec));
        }

        protected void SetMeasuredDimension(int measuredWidth, int measuredHeight)
        {
            MeasuredWidth = measuredWidth;
            MeasuredHeight = measuredHeight;
        }

        public void Layout(int l, int t, int r, int b)
        {
            // Here OnSizeChanged runs on any move, even with the same size; Android calls it only
            // when width or height change.
            var changed = l != Left || t != Top || r != Right || b != Bottom;
            var oldWidth = Width;
            var oldHeight = Height;
            Left = l;
            Top = t;
            Right = r;
            Bottom = b;
            if (changed)
            {
                OnSizeChanged(Width, Height, oldWidth, oldHeight);
            }
            OnLayout(changed, l, t, r, b);
        }

        protected virtual void OnLayout(bool changed, int left, int top, int right, int bottom)
        {
        }

        protected virtual void OnSizeChanged(int w, int h, int oldw, int oldh)
        {
        }

        public virtual void Draw(Canvas canvas) => OnDraw(canvas);

        protected virtual void OnDraw(Canvas canvas)
        {
        }

        protected virtual void DispatchDraw(Canvas canvas)
        {
        }

        protected virtual void OnAttachedToWindow()
        {
        }

        protected virtual void OnDetachedFromWindow()
        {
        }

        protected virtual void OnFinishInflate()
        {
        }

        protected virtual void OnVisibilityChanged(View changedView, [GeneratedEnum] ViewStates visibility)
        {
        }

        protected virtual void OnFocusChanged(bool gainFocus, [GeneratedEnum] FocusSearchDirection direction, Rect previouslyFocusedRect)
        {
        }

        internal void AttachedToWindow() => OnAttachedToWindow();

        internal void RaiseFinishInflate() => OnFinishInflate();

        internal void DetachedFromWindow() => OnDetachedFromWindow();

        /// <summary>
        /// Only this view's own Left and Top: no ancestors, translation or scroll are added, unlike
        /// Android, which gives the position on the screen.
        /// </summary>
        public void GetLocationOnScreen(int[] location)
        {
            location[0] = Left;
            location[1] = Top;
        }

        public void GetLocationInWindow(int[] location) => GetLocationOnScreen(location);

        /// <summary>
        /// The rect stays in parent coordinates and is not clipped by ancestors; Android gives root
        /// coordinates, clipped, and returns false when nothing shows.
        /// </summary>
        public bool GetGlobalVisibleRect(Rect r)
        {
            r.Set(Left, Top, Right, Bottom);
            return IsShown;
        }

        public void GetHitRect(Rect outRect) => outRect.Set(Left, Top, Right, Bottom);

        public void GetDrawingRect(Rect outRect) => outRect.Set(ScrollX, ScrollY, ScrollX + Width, ScrollY + Height);

        public ViewPropertyAnimator Animate() => new ViewPropertyAnimator(this);

        public void StartAnimation(Android.Views.Animations.Animation animation)
        {
            animation?.RunOn(this);
        }

        public void ClearAnimation()
        {
        }

        public Android.Views.Animations.Animation Animation { get; set; }

        public void ScrollTo(int x, int y)
        {
            ScrollX = x;
            ScrollY = y;
        }

        public void ScrollBy(int x, int y) => ScrollTo(ScrollX + x, ScrollY + y);

        public void BringToFront()
        {
        }

        public bool PerformHapticFeedback(FeedbackConstants feedbackConstant) => true;

        public void PlaySoundEffect(SoundEffects soundConstant)
        {
        }

        public void SetOnApplyWindowInsetsListener(IOnApplyWindowInsetsListener listener)
        {
        }

        public void SetOnCreateContextMenuListener(IOnCreateContextMenuListener l)
        {
        }

        public void ClearFocus() => SetFocused(false);

        /// <summary>
        /// Always succeeds here, even for a view that is not focusable, and no other view loses
        /// focus; on Android only focusable views take focus and it moves from the view that held
        /// it.
        /// </summary>
        public virtual bool RequestFocus()
        {
            SetFocused(true);
            return true;
        }

        public bool RequestFocus(FocusSearchDirection direction) => RequestFocus();

        internal void SetFocused(bool focused)
        {
            if (_focused == focused)
            {
                return;
            }
            _focused = focused;
            OnFocusChanged(focused, FocusSearchDirection.Forward, null);
            _focusListener?.OnFocusChange(this, focused);
            FocusChange?.Invoke(this, new FocusChangeEventArgs(focused));
        }

        public View FindFocus()
        {
            if (_focused)
            {
                return this;
            }
            if (this is ViewGroup group)
            {
                foreach (var child in group.Children)
                {
                    var found = child.FindFocus();
                    if (found != null)
                    {
                        return found;
                    }
                }
            }
            return null;
        }

        #endregion

        #region Input

        /// <summary>
        /// The Click handlers are the view's one click listener, as on Android: adding one replaces
        /// a listener set with SetOnClickListener, and setting a listener replaces the handlers.
        /// </summary>
        public event EventHandler Click
        {
            add
            {
                var handlers = _clickListener as ClickHandlers ?? new ClickHandlers();
                handlers.Handlers += value;
                SetOnClickListener(handlers);
            }
            remove
            {
                if (_clickListener is ClickHandlers handlers)
                {
                    handlers.Handlers -= value;
                }
            }
        }

        sealed class ClickHandlers : Java.Lang.Object, IOnClickListener
        {
            public EventHandler Handlers;

            public void OnClick(View v) => Handlers?.Invoke(v, EventArgs.Empty);
        }

        public event EventHandler<LongClickEventArgs> LongClick;

        public event EventHandler<TouchEventArgs> Touch;

        public event EventHandler<FocusChangeEventArgs> FocusChange;

        public event EventHandler<KeyEventArgs> KeyPress;

        public event EventHandler<LayoutChangeEventArgs> LayoutChange;

        public event EventHandler ViewAttachedToWindow;

        public event EventHandler ViewDetachedFromWindow;

        public void SetOnClickListener(IOnClickListener l)
        {
            Clickable = true;
            _clickListener = l;
        }

        public void SetOnLongClickListener(IOnLongClickListener l)
        {
            LongClickable = true;
            _longClickListener = l;
        }

        public bool HasOnClickListeners => _clickListener != null;

        /// <summary>A click: the click listener runs (nothing runs on a disabled view).</summary>
        public virtual bool PerformClick()
        {
            // Android's PerformClick does not check Enabled, as disabled views are stopped in its
            // OnTouchEvent; here a disabled view returns false without running the listener.
            if (!Enabled)
            {
                return false;
            }
            if (_clickListener == null)
            {
                return false;
            }
            _clickListener.OnClick(this);
            return true;
        }

        public virtual bool PerformLongClick()
        {
            if (!Enabled)
            {
                return false;
            }
            var handled = _longClickListener != null && _longClickListener.OnLongClick(this);
            if (LongClick != null)
            {
                var args = new LongClickEventArgs(true);
                LongClick(this, args);
                handled = handled || args.Handled;
            }
            return handled;
        }

        public virtual bool DispatchTouchEvent(MotionEvent e)
        {
            if (_touchListener != null && _touchListener.OnTouch(this, e))
            {
                return true;
            }
            if (Touch != null)
            {
                var args = new TouchEventArgs(true, e);
                Touch(this, args);
                if (args.Handled)
                {
                    return true;
                }
            }
            return OnTouchEvent(e);
        }

        public virtual bool OnTouchEvent(MotionEvent e)
        {
            // Only an Up action clicks here, with no pressed state or long press; on Android a
            // disabled clickable view still consumes the touch.
            if (e.Action == MotionEventActions.Up && (Clickable || HasOnClickListeners))
            {
                return PerformClick();
            }
            return false;
        }

        public virtual bool OnInterceptTouchEvent(MotionEvent ev) => false;

        public virtual bool DispatchKeyEvent(KeyEvent e)
        {
            if (_keyListener != null && _keyListener.OnKey(this, e.KeyCode, e))
            {
                return true;
            }
            if (KeyPress != null)
            {
                var args = new KeyEventArgs(true, e.KeyCode, e);
                KeyPress(this, args);
                if (args.Handled)
                {
                    return true;
                }
            }
            return e.Action == KeyEventActions.Down ? OnKeyDown(e.KeyCode, e) : OnKeyUp(e.KeyCode, e);
        }

        public virtual bool OnKeyDown([GeneratedEnum] Keycode keyCode, KeyEvent e) => false;

        public virtual bool OnKeyUp([GeneratedEnum] Keycode keyCode, KeyEvent e) => false;

        public virtual bool OnKeyLongPress([GeneratedEnum] Keycode keyCode, KeyEvent e) => false;

        public virtual bool OnKeyMultiple([GeneratedEnum] Keycode keyCode, int repeatCount, KeyEvent e) => false;

        public virtual bool OnKeyPreIme([GeneratedEnum] Keycode keyCode, KeyEvent e) => false;

        public virtual void InvalidateDrawable(Drawable who)
        {
        }

        public virtual void ScheduleDrawable(Drawable who, Java.Lang.IRunnable what, long when)
        {
        }

        public virtual void UnscheduleDrawable(Drawable who, Java.Lang.IRunnable what)
        {
        }

        internal void RaiseLayoutChange() => LayoutChange?.Invoke(this, new LayoutChangeEventArgs(Left, Top, Right, Bottom, Left, Top, Right, Bottom));

        internal void RaiseAttached() => ViewAttachedToWindow?.Invoke(this, EventArgs.Empty);

        internal void RaiseDetached() => ViewDetachedFromWindow?.Invoke(this, EventArgs.Empty);

        #endregion

        public static View Inflate(Context context, int resource, ViewGroup root) => LayoutInflater.From(context).Inflate(resource, root);

        /// <summary>
        /// Here ids count up from 0x01000000 with no wrap; Android's generated ids stay between 1
        /// and 0x00FFFFFF.
        /// </summary>
        public static int GenerateViewId() => System.Threading.Interlocked.Increment(ref _nextGeneratedId);

        static int _nextGeneratedId = 0x00FFFFFF;

        public override string ToString() => GetType().Name + "{id=" + Id + "}";

        #region Listeners

        public interface IOnClickListener : IJavaObject
        {
            void OnClick(View v);
        }

        public interface IOnLongClickListener : IJavaObject
        {
            bool OnLongClick(View v);
        }

        public interface IOnTouchListener : IJavaObject
        {
            bool OnTouch(View v, MotionEvent e);
        }

        public interface IOnFocusChangeListener : IJavaObject
        {
            void OnFocusChange(View v, bool hasFocus);
        }

        public interface IOnKeyListener : IJavaObject
        {
            bool OnKey(View v, [GeneratedEnum] Keycode keyCode, KeyEvent e);
        }

        public interface IOnLayoutChangeListener : IJavaObject
        {
            void OnLayoutChange(View v, int left, int top, int right, int bottom, int oldLeft, int oldTop, int oldRight, int oldBottom);
        }

        public interface IOnCreateContextMenuListener : IJavaObject
        {
            void OnCreateContextMenu(IContextMenu menu, View v, IContextMenuContextMenuInfo menuInfo);
        }

        public interface IOnApplyWindowInsetsListener : IJavaObject
        {
            WindowInsets OnApplyWindowInsets(View v, WindowInsets insets);
        }

        public class LongClickEventArgs : EventArgs
        {
            public LongClickEventArgs(bool handled)
            {
                Handled = handled;
            }

            public bool Handled { get; set; }
        }

        public class TouchEventArgs : EventArgs
        {
            public TouchEventArgs(bool handled, MotionEvent e)
            {
                Handled = handled;
                Event = e;
            }

            public bool Handled { get; set; }

            public MotionEvent Event { get; }
        }

        public class FocusChangeEventArgs : EventArgs
        {
            public FocusChangeEventArgs(bool hasFocus)
            {
                HasFocus = hasFocus;
            }

            public bool HasFocus { get; }
        }

        public class KeyEventArgs : EventArgs
        {
            public KeyEventArgs(bool handled, Keycode keyCode, KeyEvent e)
            {
                Handled = handled;
                KeyCode = keyCode;
                Event = e;
            }

            public bool Handled { get; set; }

            public Keycode KeyCode { get; }

            public KeyEvent Event { get; }
        }

        public class LayoutChangeEventArgs : EventArgs
        {
            public LayoutChangeEventArgs(int left, int top, int right, int bottom, int oldLeft, int oldTop, int oldRight, int oldBottom)
            {
                Left = left;
                Top = top;
                Right = right;
                Bottom = bottom;
                OldLeft = oldLeft;
                OldTop = oldTop;
                OldRight = oldRight;
                OldBottom = oldBottom;
            }

            public int Left { get; }

            public int Top { get; }

            public int Right { get; }

            public int Bottom { get; }

            public int OldLeft { get; }

            public int OldTop { get; }

            public int OldRight { get; }

            public int OldBottom { get; }
        }

        #endregion
    }

    public enum LayerType
    {
        None = 0,
        Software = 1,
        Hardware = 2,
    }

    public enum FeedbackConstants
    {
        LongPress = 0,
        VirtualKey = 1,
        KeyboardTap = 3,
    }

    public enum SoundEffects
    {
        Click = 0,
    }

    [Flags]
    public enum StatusBarVisibility
    {
        Visible = 0,
        Hidden = 1,
    }

    public class WindowInsets : Java.Lang.Object
    {
        public int SystemWindowInsetTop => 0;

        public int SystemWindowInsetBottom => 0;
    }

    public class ViewTreeObserver : Java.Lang.Object
    {
        public event EventHandler GlobalLayout;

        public event EventHandler<PreDrawEventArgs> PreDraw;

        public bool IsAlive => true;

        public void AddOnGlobalLayoutListener(IOnGlobalLayoutListener listener) => _globalLayoutListeners.Add(listener);

        public void RemoveOnGlobalLayoutListener(IOnGlobalLayoutListener listener) => _globalLayoutListeners.Remove(listener);

        public void RemoveGlobalOnLayoutListener(IOnGlobalLayoutListener listener) => _globalLayoutListeners.Remove(listener);

        readonly List<IOnGlobalLayoutListener> _globalLayoutListeners = new List<IOnGlobalLayoutListener>();

        /// <summary>Tells the listeners that a layout pass happened.</summary>
        public void DispatchOnGlobalLayout()
        {
            foreach (var listener in _globalLayoutListeners.ToList())
            {
                listener.OnGlobalLayout();
            }
            GlobalLayout?.Invoke(this, EventArgs.Empty);
            // PreDraw is raised in the same call as the global layout here; Android dispatches it
            // separately, before each draw.
            PreDraw?.Invoke(this, new PreDrawEventArgs(true));
        }

        public interface IOnGlobalLayoutListener : IJavaObject
        {
            void OnGlobalLayout();
        }

        public class PreDrawEventArgs : EventArgs
        {
            public PreDrawEventArgs(bool handled)
            {
                Handled = handled;
            }

            public bool Handled { get; set; }
        }
    }

    /// <summary>A view that holds other views.</summary>
    public class ViewGroup : View, IViewParent, IViewManager
    {
        readonly List<View> _children = new List<View>();

        public ViewGroup(Context context) : base(context)
        {
        }

        public ViewGroup(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public ViewGroup(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        protected ViewGroup(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>The layout resource this view was inflated from (0 when built in code).</summary>
        public int LayoutResourceId { get; internal set; }

        internal IEnumerable<View> Children => _children.ToList();

        /// <summary>The child views, in order (the host example walks the screen with it).</summary>
        public IReadOnlyList<View> ChildViews => _children.ToList();

        public int ChildCount => _children.Count;

        public bool ClipChildren { get; set; } = true;

        public bool ClipToPadding { get; set; } = true;

        public DescendantFocusability DescendantFocusability { get; set; }

        public bool MotionEventSplittingEnabled { get; set; }

        public View FocusedChild => _children.FirstOrDefault(c => c.FindFocus() != null);

        public event EventHandler<ChildViewAddedEventArgs> ChildViewAdded;

        public event EventHandler<ChildViewRemovedEventArgs> ChildViewRemoved;

        public View GetChildAt(int index) => index >= 0 && index < _children.Count ? _children[index] : null;

        public int IndexOfChild(View child) => _children.IndexOf(child);

        public virtual void AddView(View child) => AddView(child, -1);

        public virtual void AddView(View child, int index)
        {
            if (child == null)
            {
                throw new Java.Lang.IllegalArgumentException("Cannot add a null child view to a ViewGroup");
            }
            if (child.Parent != null)
            {
                throw new Java.Lang.IllegalStateException("The specified child already has a parent. You must call removeView() on the child's parent first.");
            }
            // An index past the end appends here; Android throws for an index greater than the
            // child count.
            if (index < 0 || index > _children.Count)
            {
                _children.Add(child);
            }
            else
            {
                _children.Insert(index, child);
            }
            child.Parent = this;
            if (child.LayoutParameters == null)
            {
                child.LayoutParameters = GenerateDefaultLayoutParams();
            }
            OnViewAdded(child);
            // The attach callbacks run on every add, for the child alone and whether or not this
            // group is attached; Android runs them for the whole subtree, and only once the parent
            // is in a window.
            child.AttachedToWindow();
            child.RaiseAttached();
            ChildViewAdded?.Invoke(this, new ChildViewAddedEventArgs(this, child));
        }

        public virtual void AddView(View child, LayoutParams @params)
        {
            child.LayoutParameters = @params;
            AddView(child, -1);
        }

        public virtual void AddView(View child, int index, LayoutParams @params)
        {
            child.LayoutParameters = @params;
            AddView(child, index);
        }

        public virtual void AddView(View child, int width, int height)
        {
            child.LayoutParameters = new LayoutParams(width, height);
            AddView(child, -1);
        }

        public virtual void RemoveView(View view)
        {
            if (view != null && _children.Remove(view))
            {
                Detach(view);
            }
        }

        public virtual void RemoveViewAt(int index)
        {
            var view = _children[index];
            _children.RemoveAt(index);
            Detach(view);
        }

        public virtual void RemoveAllViews()
        {
            foreach (var view in _children.ToList())
            {
                _children.Remove(view);
                Detach(view);
            }
        }

        public void RemoveAllViewsInLayout() => RemoveAllViews();

        public void RemoveViews(int start, int count)
        {
            foreach (var view in _children.Skip(start).Take(count).ToList())
            {
                RemoveView(view);
            }
        }

        void Detach(View view)
        {
            view.Parent = null;
            OnViewRemoved(view);
            view.DetachedFromWindow();
            view.RaiseDetached();
            ChildViewRemoved?.Invoke(this, new ChildViewRemovedEventArgs(this, view));
        }

        public virtual void UpdateViewLayout(View view, LayoutParams @params) => view.LayoutParameters = @params;

        public virtual void OnViewAdded(View child)
        {
        }

        public virtual void OnViewRemoved(View child)
        {
        }

        protected virtual LayoutParams GenerateDefaultLayoutParams() => new LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent);

        /// <summary>
        /// The attributes are ignored here; Android reads layout_width and layout_height from them
        /// and throws when they are missing.
        /// </summary>
        public virtual LayoutParams GenerateLayoutParams(IAttributeSet attrs) => new LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent);

        internal override View FindViewTraversal(int id)
        {
            if (id != NoId && Id == id)
            {
                return this;
            }
            foreach (var child in _children)
            {
                var found = child.FindViewTraversal(id);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        public override bool DispatchTouchEvent(MotionEvent e)
        {
            if (!OnInterceptTouchEvent(e))
            {
                foreach (var child in Enumerable.Reverse(_children))
                {
                    // The event is tested against the child's bounds in this group's coordinates
                    // and passed on unchanged; Android offsets it into the child's coordinates,
                    // allowing for scroll and transforms.
                    if (child.Visibility == ViewStates.Visible && child.Left <= e.GetX() && e.GetX() <= child.Right && child.Top <= e.GetY() && e.GetY() <= child.Bottom && child.Width > 0 && child.DispatchTouchEvent(e))
                    {
                        return true;
                    }
                }
            }
            return base.DispatchTouchEvent(e);
        }

        public virtual void RequestDisallowInterceptTouchEvent(bool disallowIntercept)
        {
        }

        public void SetClipChildren(bool clipChildren) => ClipChildren = clipChildren;

        public void SetClipToPadding(bool clipToPadding) => ClipToPadding = clipToPadding;

        public LayoutTransition LayoutTransition { get; set; }

        public class LayoutParams : Java.Lang.Object
        {
            public const int MatchParent = -1;
            public const int FillParent = -1;
            public const int WrapContent = -2;

            public LayoutParams(int width, int height)
            {
                Width = width;
                Height = height;
            }

            public LayoutParams(LayoutParams source) : this(source.Width, source.Height)
            {
            }

            public LayoutParams(Context c, IAttributeSet attrs) : this(WrapContent, WrapContent)
            {
            }

            public int Width { get; set; }

            public int Height { get; set; }
        }

        public class MarginLayoutParams : LayoutParams
        {
            public MarginLayoutParams(int width, int height) : base(width, height)
            {
            }

            public MarginLayoutParams(LayoutParams source) : base(source)
            {
                if (source is MarginLayoutParams margins)
                {
                    SetMargins(margins.LeftMargin, margins.TopMargin, margins.RightMargin, margins.BottomMargin);
                }
            }

            public MarginLayoutParams(Context c, IAttributeSet attrs) : base(c, attrs)
            {
            }

            public int LeftMargin { get; set; }

            public int TopMargin { get; set; }

            public int RightMargin { get; set; }

            public int BottomMargin { get; set; }

            /// <summary>
            /// Start and end map to left and right whatever the layout direction; Android keeps
            /// them apart and resolves them for right-to-left layouts.
            /// </summary>
            public int MarginStart
            {
                get => LeftMargin;
                set => LeftMargin = value;
            }

            public int MarginEnd
            {
                get => RightMargin;
                set => RightMargin = value;
            }

            public void SetMargins(int left, int top, int right, int bottom)
            {
                LeftMargin = left;
                TopMargin = top;
                RightMargin = right;
                BottomMargin = bottom;
            }
        }

        public class ChildViewAddedEventArgs : EventArgs
        {
            public ChildViewAddedEventArgs(View parent, View child)
            {
                Parent = parent;
                Child = child;
            }

            public View Parent { get; }

            public View Child { get; }
        }

        public class ChildViewRemovedEventArgs : EventArgs
        {
            public ChildViewRemovedEventArgs(View parent, View child)
            {
                Parent = parent;
                Child = child;
            }

            public View Parent { get; }

            public View Child { get; }
        }
    }

    public enum DescendantFocusability
    {
        BeforeDescendants = 131072,
        AfterDescendants = 262144,
        BlockDescendants = 393216,
    }

    public class LayoutTransition : Java.Lang.Object
    {
    }

    public interface IViewManager : IJavaObject
    {
        void AddView(View view, ViewGroup.LayoutParams @params);

        void RemoveView(View view);

        void UpdateViewLayout(View view, ViewGroup.LayoutParams @params);
    }

    /// <summary>
    /// Animates view properties. Animations end at once here: each value is set when asked for,
    /// as the animation would end with it; end actions run when the animation "ends" (next post).
    /// </summary>
    public class ViewPropertyAnimator : Java.Lang.Object
    {
        readonly View _view;
        Action _endAction;

        internal ViewPropertyAnimator(View view)
        {
            _view = view;
        }

        ViewPropertyAnimator Change(Action change)
        {
            change();
            return this;
        }

        public ViewPropertyAnimator Alpha(float value) => Change(() => _view.Alpha = value);

        public ViewPropertyAnimator TranslationX(float value) => Change(() => _view.TranslationX = value);

        public ViewPropertyAnimator TranslationY(float value) => Change(() => _view.TranslationY = value);

        public ViewPropertyAnimator ScaleX(float value) => Change(() => _view.ScaleX = value);

        public ViewPropertyAnimator ScaleY(float value) => Change(() => _view.ScaleY = value);

        public ViewPropertyAnimator Rotation(float value) => Change(() => _view.Rotation = value);

        public ViewPropertyAnimator X(float value) => Change(() => _view.SetX(value));

        public ViewPropertyAnimator Y(float value) => Change(() => _view.SetY(value));

        public ViewPropertyAnimator SetDuration(long duration) => this;

        public ViewPropertyAnimator SetStartDelay(long delay) => this;

        public ViewPropertyAnimator SetInterpolator(Android.Animation.ITimeInterpolator interpolator) => this;

        /// <summary>
        /// The listener gets null as the animator, and its end shares one slot with WithEndAction,
        /// so either replaces the other; Android passes the animator and keeps the listener and end
        /// action apart.
        /// </summary>
        public ViewPropertyAnimator SetListener(Android.Animation.Animator.IAnimatorListener listener)
        {
            listener?.OnAnimationStart(null);
            return End(() => listener?.OnAnimationEnd(null));
        }

        public ViewPropertyAnimator WithEndAction(Java.Lang.IRunnable runnable) => End(runnable.Run);

        public ViewPropertyAnimator WithEndAction(Action action) => End(action);

        public ViewPropertyAnimator WithStartAction(Action action)
        {
            action?.Invoke();
            return this;
        }

        ViewPropertyAnimator End(Action action)
        {
            _endAction = action;
            new Android.OS.Handler(Android.OS.Looper.MainLooper).Post(() =>
            {
                var end = _endAction;
                _endAction = null;
                end?.Invoke();
            });
            return this;
        }

        public void Start()
        {
        }

        /// <summary>
        /// Only drops a pending end action; values are already set and no cancel is reported,
        /// unlike Android, which tells the listener of the cancel.
        /// </summary>
        public void Cancel() => _endAction = null;
    }
}
