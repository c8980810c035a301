// Stand-in for Mono.Android written for this project: android.widget. Text views keep their text
// and raise the text events; compound buttons keep their checked state; pickers keep their values;
// Toast records what it shows.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;

namespace Android.Widget
{
    public class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context) : base(context)
        {
        }

        public FrameLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public FrameLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        protected FrameLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public Drawable Foreground { get; set; }

        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height)
            {
            }

            public LayoutParams(int width, int height, GravityFlags gravity) : base(width, height)
            {
                Gravity = gravity;
            }

            public LayoutParams(ViewGroup.LayoutParams source) : base(source)
            {
            }

            public GravityFlags Gravity { get; set; }
        }
    }

    public enum Orientation
    {
        Horizontal = 0,
        Vertical = 1,
    }

    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context)
        {
        }

        public LinearLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public LinearLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        protected LinearLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public Orientation Orientation { get; set; }

        public float WeightSum { get; set; }

        /// <summary>
        /// The gravity is dropped here, while Android uses it to place the children.
        /// </summary>
        public void SetGravity(GravityFlags gravity)
        {
        }

        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height)
            {
            }

            public LayoutParams(int width, int height, float weight) : base(width, height)
            {
                Weight = weight;
            }

            public LayoutParams(ViewGroup.LayoutParams source) : base(source)
            {
            }

            public float Weight { get; set; }

            public GravityFlags Gravity { get; set; }
        }
    }

    public enum LayoutRules
    {
        LeftOf = 0,
        RightOf = 1,
        Above = 2,
        Below = 3,
        AlignParentLeft = 9,
        AlignParentTop = 10,
        AlignParentRight = 11,
        AlignParentBottom = 12,
        CenterInParent = 13,
        CenterHorizontal = 14,
        CenterVertical = 15,
    }

    public class RelativeLayout : ViewGroup
    {
        public RelativeLayout(Context context) : base(context)
        {
        }

        public RelativeLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public RelativeLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        protected RelativeLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public new class LayoutParams : MarginLayoutParams
        {
            readonly Dictionary<LayoutRules, int> _rules = new Dictionary<LayoutRules, int>();

            public LayoutParams(int width, int height) : base(width, height)
            {
            }

            public LayoutParams(ViewGroup.LayoutParams source) : base(source)
            {
            }

            /// <summary>
            /// In Android the plain rule also stores -1 (its true value), so these two overloads
            /// match it.
            /// </summary>
            public void AddRule(LayoutRules verb) => _rules[verb] = -1;

            public void AddRule(LayoutRules verb, int subject) => _rules[verb] = subject;

            public void RemoveRule(LayoutRules verb) => _rules.Remove(verb);
        }
    }

    public class TableLayout : LinearLayout
    {
        public TableLayout(Context context) : base(context)
        {
        }

        public TableLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }

    public class TableRow : LinearLayout
    {
        public TableRow(Context context) : base(context)
        {
        }

        public TableRow(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public new class LayoutParams : LinearLayout.LayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height)
            {
            }

            public LayoutParams(int width, int height, float weight) : base(width, height, weight)
            {
            }
        }
    }

    public class ScrollView : FrameLayout
    {
        public ScrollView(Context context) : base(context)
        {
        }

        public ScrollView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public ScrollView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        protected ScrollView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public bool FillViewport { get; set; }

        public bool FullScroll(FocusSearchDirection direction)
        {
            // The scroll happens at once and the method always returns true. Down passes
            // int.MaxValue, and any other direction goes to the top.
            ScrollTo(0, direction == FocusSearchDirection.Down ? int.MaxValue : 0);
            return true;
        }

        /// <summary>
        /// Both smooth scrolls jump at once here, while Android animates them.
        /// </summary>
        public void SmoothScrollTo(int x, int y) => ScrollTo(x, y);

        public void SmoothScrollBy(int dx, int dy) => ScrollBy(dx, dy);
    }

    public class HorizontalScrollView : FrameLayout
    {
        public HorizontalScrollView(Context context) : base(context)
        {
        }

        public HorizontalScrollView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        protected HorizontalScrollView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// This jumps at once, while Android animates the scroll.
        /// </summary>
        public void SmoothScrollTo(int x, int y) => ScrollTo(x, y);
    }

    public enum ImeActionResult
    {
    }

    /// <summary>A text view: it keeps its text and tells its watchers when it changes.</summary>
    public class TextView : View
    {
        string _text = string.Empty;
        string _hint;
        readonly List<ITextWatcher> _watchers = new List<ITextWatcher>();
        IOnEditorActionListener _editorActionListener;
        readonly Editable _editable;

        public TextView(Context context) : base(context)
        {
            _editable = new Editable(this);
        }

        public TextView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            _editable = new Editable(this);
        }

        public TextView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            _editable = new Editable(this);
        }

        public TextView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
            _editable = new Editable(this);
        }

        protected TextView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            _editable = new Editable(this);
        }

        #region Text

        public virtual string Text
        {
            get => _text;
            set => SetTextInternal(value ?? string.Empty);
        }

        public Java.Lang.ICharSequence TextFormatted
        {
            get => new Java.Lang.String(_text);
            set => Text = value?.ToString();
        }

        public IEditable EditableText => _editable;

        public string Hint
        {
            get => _hint;
            set => _hint = value;
        }

        public Java.Lang.ICharSequence HintFormatted
        {
            get => _hint == null ? null : new Java.Lang.String(_hint);
            set => _hint = value?.ToString();
        }

        public int Length() => _text.Length;

        public void SetText(string text, BufferType type) => Text = text;

        public void SetText(Java.Lang.ICharSequence text, BufferType type) => Text = text?.ToString();

        public void SetText(int resid) => Text = Resources.GetString(resid);

        public void SetText(char[] text, int start, int len) => Text = new string(text, start, len);

        public void SetHint(int resid) => Hint = Resources.GetString(resid);

        public void Append(string text) => Text = _text + text;

        public void Append(Java.Lang.ICharSequence text) => Append(text?.ToString());

        internal void SetTextInternal(string value)
        {
            var before = _text;
            // Setting the same text again returns here with no events. Android's setText notifies
            // its watchers even then.
            if (before == value)
            {
                return;
            }
            foreach (var watcher in _watchers.ToList())
            {
                // A full replace is reported as start 0, the old length as count and the new
                // length as after. For example, "ab" becoming "xyz" gives (0, 2, 3), as Android
                // does for setText.
                watcher.BeforeTextChanged(new Java.Lang.String(before), 0, before.Length, value.Length);
            }
            BeforeTextChanged?.Invoke(this, new TextChangedEventArgs(new Java.Lang.String(before), 0, before.Length, value.Length));
            _text = value;
            // Text set here is never passed through the stored input filters, while Android's
            // setText runs them.
            if (SelectionStart > _text.Length || SelectionEnd > _text.Length)
            {
                SelectionStart = SelectionEnd = _text.Length;
            }
            OnTextChanged(new Java.Lang.String(value), 0, before.Length, value.Length);
            foreach (var watcher in _watchers.ToList())
            {
                watcher.OnTextChanged(new Java.Lang.String(value), 0, before.Length, value.Length);
            }
            TextChanged?.Invoke(this, new TextChangedEventArgs(new Java.Lang.String(value), 0, before.Length, value.Length));
            foreach (var watcher in _watchers.ToList())
            {
                watcher.AfterTextChanged(_editable);
            }
            AfterTextChanged?.Invoke(this, new AfterTextChangedEventArgs(_editable));
        }

        protected virtual void OnTextChanged(Java.Lang.ICharSequence text, int start, int lengthBefore, int lengthAfter)
        {
        }

        public event EventHandler<TextChangedEventArgs> BeforeTextChanged;

        public event EventHandler<TextChangedEventArgs> TextChanged;

        public event EventHandler<AfterTextChangedEventArgs> AfterTextChanged;

        public event EventHandler<EditorActionEventArgs> EditorAction;

        public void AddTextChangedListener(ITextWatcher watcher) => _watchers.Add(watcher);

        public void RemoveTextChangedListener(ITextWatcher watcher) => _watchers.Remove(watcher);

        public void SetOnEditorActionListener(IOnEditorActionListener l) => _editorActionListener = l;

        /// <summary>The keyboard's action key (Done, Next, ...) is pressed on this view.</summary>
        public virtual void OnEditorAction([GeneratedEnum] ImeAction actionCode)
        {
            var handled = _editorActionListener != null && _editorActionListener.OnEditorAction(this, actionCode, null);
            if (!handled)
            {
                EditorAction?.Invoke(this, new EditorActionEventArgs(false, actionCode, null));
            }
        }

        public int SelectionStart { get; private set; }

        public int SelectionEnd { get; private set; }

        internal void SetSelectionInternal(int start, int end)
        {
            // Out-of-range indexes are clamped here, so 9 on "abc" becomes 3. Android's
            // setSelection throws IndexOutOfBoundsException instead.
            SelectionStart = Math.Max(0, Math.Min(start, _text.Length));
            SelectionEnd = Math.Max(0, Math.Min(end, _text.Length));
        }

        #endregion

        #region Appearance

        public Color CurrentTextColor { get; private set; } = Color.Black;

        public Android.Content.Res.ColorStateList TextColors { get; private set; }

        public float TextSize { get; set; } = 14f;

        public Typeface Typeface { get; set; }

        public GravityFlags Gravity { get; set; }

        public InputTypes InputType { get; set; }

        public ImeAction ImeOptions { get; set; }

        public int MaxLines { get; set; }

        public int MinLines { get; set; }

        public int Lines { get; set; }

        public TextUtils.TruncateAt Ellipsize { get; set; }

        public IInputFilter[] GetFilters() => _filters;

        IInputFilter[] _filters = new IInputFilter[0];

        public void SetFilters(IInputFilter[] filters) => _filters = filters ?? new IInputFilter[0];

        public Android.Text.Method.IMovementMethod MovementMethod { get; set; }

        public Android.Text.Method.ITransformationMethod TransformationMethod { get; set; }

        public Android.Text.Method.IKeyListener KeyListener { get; set; }

        /// <summary>The error shown on the view (null when none).</summary>
        public string Error { get; set; }

        /// <summary>
        /// The icon is ignored. Only the message is kept.
        /// </summary>
        public void SetError(string error, Drawable icon) => Error = error;

        public Java.Lang.ICharSequence ErrorFormatted
        {
            get => Error == null ? null : new Java.Lang.String(Error);
            set => Error = value?.ToString();
        }

        public void SetTextColor(Color color) => CurrentTextColor = color;

        public void SetTextColor(Android.Content.Res.ColorStateList colors)
        {
            TextColors = colors;
            CurrentTextColor = colors == null ? CurrentTextColor : new Color(colors.DefaultColor);
        }

        /// <summary>
        /// This does nothing here, while Android recolors the hint.
        /// </summary>
        public void SetHintTextColor(Color color)
        {
        }

        /// <summary>
        /// The unit is ignored and the raw number is stored. Android converts it to pixels, and its
        /// TextSize returns pixels.
        /// </summary>
        public void SetTextSize(ComplexUnitType unit, float size) => TextSize = size;

        /// <summary>
        /// The style argument is dropped and only the typeface is kept.
        /// </summary>
        public void SetTypeface(Typeface tf, TypefaceStyle style) => Typeface = tf;

        public void SetTypeface(Typeface tf) => Typeface = tf;

        /// <summary>
        /// Both SetTextAppearance overloads do nothing here. In Android they apply the style's
        /// size, color and typeface.
        /// </summary>
        public void SetTextAppearance(int resId)
        {
        }

        public void SetTextAppearance(Context context, int resId)
        {
        }

        /// <summary>
        /// False sets MaxLines to 0 here, while Android lifts the limit instead.
        /// </summary>
        public void SetSingleLine(bool singleLine) => MaxLines = singleLine ? 1 : 0;

        public void SetSingleLine() => SetSingleLine(true);

        public void SetMaxLines(int maxLines) => MaxLines = maxLines;

        public void SetMinLines(int minLines) => MinLines = minLines;

        public void SetLines(int lines) => Lines = lines;

        /// <summary>
        /// This and the drawable, cursor, scrolling and spacing setters below do nothing here.
        /// Android's versions change the view.
        /// </summary>
        public void SetAllCaps(bool allCaps)
        {
        }

        public void SetCompoundDrawablesWithIntrinsicBounds(int left, int top, int right, int bottom)
        {
        }

        public void SetCompoundDrawablesWithIntrinsicBounds(Drawable left, Drawable top, Drawable right, Drawable bottom)
        {
        }

        public void SetCompoundDrawables(Drawable left, Drawable top, Drawable right, Drawable bottom)
        {
        }

        public void SetCursorVisible(bool visible)
        {
        }

        public void SetHorizontallyScrolling(bool whether)
        {
        }

        public void SetLineSpacing(float add, float mult)
        {
        }

        public void SetRawInputType(InputTypes type) => InputType = type;

        public Paint Paint { get; } = new Paint();

        public PaintFlags PaintFlags { get; set; }

        /// <summary>
        /// Only newline-separated lines are counted here. Android counts laid-out lines, wrapped
        /// ones included.
        /// </summary>
        public int LineCount => string.IsNullOrEmpty(_text) ? 0 : _text.Split('\n').Length;

        #endregion

        public enum BufferType
        {
            Normal = 0,
            Spannable = 1,
            Editable = 2,
        }

        public interface IOnEditorActionListener : IJavaObject
        {
            bool OnEditorAction(TextView v, [GeneratedEnum] ImeAction actionId, KeyEvent e);
        }

        public class EditorActionEventArgs : EventArgs
        {
            public EditorActionEventArgs(bool handled, ImeAction actionId, KeyEvent e)
            {
                Handled = handled;
                ActionId = actionId;
                Event = e;
            }

            public bool Handled { get; set; }

            public ImeAction ActionId { get; }

            public KeyEvent Event { get; }
        }

        /// <summary>The editable text of a text view; edits go back to the view.</summary>
        sealed class Editable : Java.Lang.Object, IEditable
        {
            readonly TextView _owner;

            public Editable(TextView owner)
            {
                _owner = owner;
            }

            public char CharAt(int index) => _owner._text[index];

            public int Length() => _owner._text.Length;

            public Java.Lang.ICharSequence SubSequenceFormatted(int start, int end) => new Java.Lang.String(_owner._text.Substring(start, end - start));

            public override string ToString() => _owner._text;

            public IEnumerator<char> GetEnumerator() => _owner._text.GetEnumerator();

            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => _owner._text.GetEnumerator();

            public IEditable Append(Java.Lang.ICharSequence text)
            {
                _owner.Text = _owner._text + text;
                return this;
            }

            public IEditable Append(char text)
            {
                _owner.Text = _owner._text + text;
                return this;
            }

            public IEditable Insert(int where, Java.Lang.ICharSequence text)
            {
                _owner.Text = _owner._text.Insert(where, text?.ToString() ?? string.Empty);
                return this;
            }

            public IEditable Delete(int st, int en)
            {
                _owner.Text = _owner._text.Remove(st, en - st);
                return this;
            }

            public IEditable Replace(int st, int en, Java.Lang.ICharSequence text)
            {
                _owner.Text = _owner._text.Remove(st, en - st).Insert(st, text?.ToString() ?? string.Empty);
                return this;
            }

            public void Clear() => _owner.Text = string.Empty;

            public void ClearSpans()
            {
            }

            public IInputFilter[] GetFilters() => _owner.GetFilters();

            public void SetFilters(IInputFilter[] filters) => _owner.SetFilters(filters);

            public void SetSpan(Java.Lang.Object what, int start, int end, SpanTypes flags)
            {
            }
        }
    }

    public static class TextViewExtensions
    {
        public static void SetText(this TextView view, string text) => view.Text = text;
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context)
        {
            Focusable = true;
        }

        public EditText(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Focusable = true;
        }

        public EditText(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            Focusable = true;
        }

        protected EditText(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public void SetSelection(int index) => SetSelectionInternal(index, index);

        public void SetSelection(int start, int stop) => SetSelectionInternal(start, stop);

        public void SelectAll() => SetSelectionInternal(0, Length());

        public void ExtendSelection(int index) => SetSelectionInternal(SelectionStart, index);
    }

    public class AutoCompleteTextView : EditText
    {
        IListAdapter _adapter;

        public AutoCompleteTextView(Context context) : base(context)
        {
        }

        public AutoCompleteTextView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public AutoCompleteTextView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        protected AutoCompleteTextView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public int Threshold { get; set; } = 2;

        public IListAdapter Adapter
        {
            get => _adapter;
            set => _adapter = value;
        }

        public void SetAdapter<T>(T adapter) where T : IListAdapter, IFilterable => _adapter = adapter;

        public bool IsPopupShowing { get; private set; }

        public event EventHandler<AdapterView.ItemClickEventArgs> ItemClick;

        public void ShowDropDown() => IsPopupShowing = true;

        public void DismissDropDown() => IsPopupShowing = false;

        public int ListSelection { get; set; }

        /// <summary>
        /// No filtering or completion ever runs here, so the drop-down opens only through
        /// ShowDropDown.
        /// </summary>
        public void PerformCompletion()
        {
        }

        public void SetDropDownBackgroundResource(int id)
        {
        }

        /// <summary>The user picks a suggestion: its text goes into the view and ItemClick is raised.</summary>
        public void PickSuggestion(int position)
        {
            var item = _adapter?.GetItem(position);
            ReplaceText(new Java.Lang.String(ConvertSelectionToString(item)));
            // This helper is not part of Android. The click passes a null parent and uses the
            // position as the id, while Android takes the id from the adapter.
            ItemClick?.Invoke(this, new AdapterView.ItemClickEventArgs(null, this, position, position));
            DismissDropDown();
        }

        protected virtual string ConvertSelectionToString(Java.Lang.Object selectedItem) => selectedItem?.ToString();

        protected virtual void ReplaceText(Java.Lang.ICharSequence text) => Text = text?.ToString();

        protected virtual void PerformFiltering(Java.Lang.ICharSequence text, int keyCode)
        {
        }

        public virtual bool EnoughToFilter() => Length() >= Threshold;
    }

    public class MultiAutoCompleteTextView : AutoCompleteTextView
    {
        public MultiAutoCompleteTextView(Context context) : base(context)
        {
        }

        public MultiAutoCompleteTextView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public MultiAutoCompleteTextView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        protected MultiAutoCompleteTextView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public ITokenizer Tokenizer { get; private set; }

        public void SetTokenizer(ITokenizer t) => Tokenizer = t;

        public interface ITokenizer : IJavaObject
        {
            int FindTokenEnd(Java.Lang.ICharSequence text, int cursor);

            int FindTokenStart(Java.Lang.ICharSequence text, int cursor);

            Java.Lang.ICharSequence TerminateTokenFormatted(Java.Lang.ICharSequence text);
        }

        public class CommaTokenizer : Java.Lang.Object, ITokenizer
        {
            public int FindTokenEnd(Java.Lang.ICharSequence text, int cursor)
            {
                var s = text.ToString();
                var i = s.IndexOf(',', cursor);
                return i < 0 ? s.Length : i;
            }

            public int FindTokenStart(Java.Lang.ICharSequence text, int cursor)
            {
                var s = text.ToString();
                var i = cursor;
                while (i > 0 && s[i - 1] != ',')
                {
                    i--;
                }
                while (i < cursor && s[i] == ' ')
                {
                    i++;
                }
                return i;
            }

            public Java.Lang.ICharSequence TerminateTokenFormatted(Java.Lang.ICharSequence text) => new Java.Lang.String(text + ", ");
        }
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context)
        {
            Clickable = true;
        }

        public Button(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Clickable = true;
        }

        public Button(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            Clickable = true;
        }

        protected Button(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }
    }

    /// <summary>A button with a checked state; a click toggles it.</summary>
    public abstract class CompoundButton : Button, ICheckable
    {
        bool _checked;
        IOnCheckedChangeListener _listener;

        protected CompoundButton(Context context) : base(context)
        {
        }

        protected CompoundButton(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        protected CompoundButton(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        protected CompoundButton(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public virtual bool Checked
        {
            get => _checked;
            set
            {
                if (_checked == value)
                {
                    return;
                }
                _checked = value;
                _listener?.OnCheckedChanged(this, value);
                CheckedChange?.Invoke(this, new CheckedChangeEventArgs(value));
            }
        }

        public event EventHandler<CheckedChangeEventArgs> CheckedChange;

        public void SetOnCheckedChangeListener(IOnCheckedChangeListener listener) => _listener = listener;

        public virtual void Toggle() => Checked = !Checked;

        public override bool PerformClick()
        {
            // Android's performClick does not check the enabled state. Here a disabled button
            // neither toggles nor clicks, and an enabled one always returns true.
            if (!Enabled)
            {
                return false;
            }
            Toggle();
            base.PerformClick();
            return true;
        }

        /// <summary>
        /// The drawable is ignored here.
        /// </summary>
        public void SetButtonDrawable(int resId)
        {
        }

        public Android.Content.Res.ColorStateList ButtonTintList { get; set; }

        public interface IOnCheckedChangeListener : IJavaObject
        {
            void OnCheckedChanged(CompoundButton buttonView, bool isChecked);
        }

        public class CheckedChangeEventArgs : EventArgs
        {
            public CheckedChangeEventArgs(bool isChecked)
            {
                IsChecked = isChecked;
            }

            public bool IsChecked { get; }
        }
    }

    public interface ICheckable : IJavaObject
    {
        bool Checked { get; set; }

        void Toggle();
    }

    public class CheckBox : CompoundButton
    {
        public CheckBox(Context context) : base(context)
        {
        }

        public CheckBox(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public CheckBox(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        protected CheckBox(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }
    }

    public class Switch : CompoundButton
    {
        public Switch(Context context) : base(context)
        {
        }

        public Switch(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public Switch(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        protected Switch(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public string TextOn { get; set; }

        public string TextOff { get; set; }
    }

    public class ToggleButton : CompoundButton
    {
        public ToggleButton(Context context) : base(context)
        {
        }

        public ToggleButton(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }

    public class RadioButton : CompoundButton
    {
        public RadioButton(Context context) : base(context)
        {
        }

        public RadioButton(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public override void Toggle()
        {
            if (!Checked)
            {
                Checked = true;
            }
        }
    }

    public class RadioGroup : LinearLayout
    {
        public RadioGroup(Context context) : base(context)
        {
        }

        public RadioGroup(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        /// <summary>
        /// Checking a RadioButton directly does not uncheck its siblings or raise the group's event
        /// here. Android's group watches its buttons and does both.
        /// </summary>
        public int CheckedRadioButtonId => Children.OfType<RadioButton>().FirstOrDefault(r => r.Checked)?.Id ?? -1;

        public event EventHandler<CheckedChangeEventArgs> CheckedChange;

        public void Check(int id)
        {
            foreach (var radio in Children.OfType<RadioButton>())
            {
                radio.Checked = radio.Id == id;
            }
            // The event fires even when the id was already checked. Android returns early for an
            // id that is already checked.
            CheckedChange?.Invoke(this, new CheckedChangeEventArgs(id));
        }

        public void ClearCheck() => Check(-1);

        public class CheckedChangeEventArgs : EventArgs
        {
            public CheckedChangeEventArgs(int checkedId)
            {
                CheckedId = checkedId;
            }

            public int CheckedId { get; }
        }
    }

    public class CheckedTextView : TextView, ICheckable
    {
        public CheckedTextView(Context context) : base(context)
        {
        }

        public CheckedTextView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public CheckedTextView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        protected CheckedTextView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public virtual bool Checked { get; set; }

        public virtual void Toggle() => Checked = !Checked;

        public void SetCheckMarkDrawable(int resId)
        {
        }

        public void SetCheckMarkDrawable(Drawable d)
        {
        }
    }

    public enum ImageViewScaleType
    {
        Matrix = 0,
        FitXy = 1,
        FitStart = 2,
        FitCenter = 3,
        FitEnd = 4,
        Center = 5,
        CenterCrop = 6,
        CenterInside = 7,
    }

    /// <summary>An image view: it keeps the bitmap, drawable or resource it is given.</summary>
    public class ImageView : View
    {
        public ImageView(Context context) : base(context)
        {
        }

        public ImageView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public ImageView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        protected ImageView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public Drawable Drawable { get; private set; }

        /// <summary>The bitmap shown (set: shown, as SetImageBitmap; MvvmCross binds it as "Bitmap").</summary>
        public Bitmap Bitmap
        {
            get => (Drawable as BitmapDrawable)?.Bitmap;
            set => SetImageBitmap(value);
        }

        public int ImageResourceId { get; private set; }

        public Android.Net.Uri ImageUri { get; private set; }

        public ImageViewScaleType ScaleType { get; set; }

        public bool AdjustViewBounds { get; set; }

        public Android.Content.Res.ColorStateList ImageTintList { get; set; }

        public virtual void SetImageBitmap(Bitmap bm)
        {
            Drawable = bm == null ? null : new BitmapDrawable(Resources, bm);
            ImageResourceId = 0;
        }

        public virtual void SetImageDrawable(Drawable drawable)
        {
            Drawable = drawable;
            ImageResourceId = drawable?.ResourceId ?? 0;
        }

        public virtual void SetImageResource(int resId)
        {
            Drawable = new Drawable { ResourceId = resId };
            ImageResourceId = resId;
        }

        public virtual void SetImageURI(Android.Net.Uri uri)
        {
            ImageUri = uri;
            // Only a file path is decoded here. Android also resolves content and resource URIs.
            Drawable = uri == null ? null : new BitmapDrawable(Resources, BitmapFactory.DecodeFile(uri.Path));
        }

        /// <summary>
        /// The color filter calls do nothing here.
        /// </summary>
        public void SetColorFilter(Color color)
        {
        }

        public void SetColorFilter(Color color, PorterDuff.Mode mode)
        {
        }

        public void ClearColorFilter()
        {
        }

        public void SetScaleType(ImageViewScaleType scaleType) => ScaleType = scaleType;
    }

    public class ImageButton : ImageView
    {
        public ImageButton(Context context) : base(context)
        {
            Clickable = true;
        }

        public ImageButton(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Clickable = true;
        }

        public ImageButton(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            Clickable = true;
        }

        protected ImageButton(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }
    }

    public class ProgressBar : View
    {
        int _progress;

        public ProgressBar(Context context) : base(context)
        {
        }

        public ProgressBar(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public ProgressBar(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        protected ProgressBar(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// Lowering Max here leaves a larger Progress as it is, while Android's setMax pulls it
        /// down.
        /// </summary>
        public int Max { get; set; } = 100;

        public int Min { get; set; }

        public virtual int Progress
        {
            get => _progress;
            // Setting Progress from code reports fromUser as true here. Android's setProgress
            // reports false.
            set => SetProgressInternal(value, true);
        }

        public bool Indeterminate { get; set; }

        public Drawable ProgressDrawable { get; set; }

        public Drawable IndeterminateDrawable { get; set; }

        public Android.Content.Res.ColorStateList ProgressTintList { get; set; }

        public Android.Content.Res.ColorStateList IndeterminateTintList { get; set; }

        public void SetProgress(int progress, bool animate) => Progress = progress;

        internal virtual void SetProgressInternal(int value, bool fromUser)
        {
            _progress = Math.Max(Min, Math.Min(Max, value));
        }
    }

    public abstract class AbsSeekBar : ProgressBar
    {
        protected AbsSeekBar(Context context) : base(context)
        {
        }

        protected AbsSeekBar(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        protected AbsSeekBar(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public Drawable Thumb { get; set; }
    }

    public class SeekBar : AbsSeekBar
    {
        IOnSeekBarChangeListener _listener;

        public SeekBar(Context context) : base(context)
        {
        }

        public SeekBar(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        protected SeekBar(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public event EventHandler<ProgressChangedEventArgs> ProgressChanged;

        public event EventHandler<StartTrackingTouchEventArgs> StartTrackingTouch;

        public event EventHandler<StopTrackingTouchEventArgs> StopTrackingTouch;

        public void SetOnSeekBarChangeListener(IOnSeekBarChangeListener l) => _listener = l;

        internal override void SetProgressInternal(int value, bool fromUser)
        {
            var before = Progress;
            base.SetProgressInternal(value, fromUser);
            if (before != Progress)
            {
                _listener?.OnProgressChanged(this, Progress, fromUser);
                ProgressChanged?.Invoke(this, new ProgressChangedEventArgs(this, Progress, fromUser));
            }
        }

        /// <summary>The user drags the thumb to a value.</summary>
        public void Slide(int value)
        {
            _listener?.OnStartTrackingTouch(this);
            StartTrackingTouch?.Invoke(this, new StartTrackingTouchEventArgs(this));
            SetProgressInternal(value, true);
            _listener?.OnStopTrackingTouch(this);
            StopTrackingTouch?.Invoke(this, new StopTrackingTouchEventArgs(this));
        }

        public interface IOnSeekBarChangeListener : IJavaObject
        {
            void OnProgressChanged(SeekBar seekBar, int progress, bool fromUser);

            void OnStartTrackingTouch(SeekBar seekBar);

            void OnStopTrackingTouch(SeekBar seekBar);
        }

        public class ProgressChangedEventArgs : EventArgs
        {
            public ProgressChangedEventArgs(SeekBar seekBar, int progress, bool fromUser)
            {
                SeekBar = seekBar;
                Progress = progress;
                FromUser = fromUser;
            }

            public SeekBar SeekBar { get; }

            public int Progress { get; }

            public bool FromUser { get; }
        }

        public class StartTrackingTouchEventArgs : EventArgs
        {
            public StartTrackingTouchEventArgs(SeekBar seekBar)
            {
                SeekBar = seekBar;
            }

            public SeekBar SeekBar { get; }
        }

        public class StopTrackingTouchEventArgs : EventArgs
        {
            public StopTrackingTouchEventArgs(SeekBar seekBar)
            {
                SeekBar = seekBar;
            }

            public SeekBar SeekBar { get; }
        }
    }

    public class RatingBar : AbsSeekBar
    {
        public RatingBar(Context context) : base(context)
        {
        }

        public float Rating { get; set; }

        public int NumStars { get; set; } = 5;
    }

    public class NumberPicker : LinearLayout
    {
        int _value;
        IOnValueChangeListener _listener;

        public NumberPicker(Context context) : base(context)
        {
        }

        public NumberPicker(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public NumberPicker(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        protected NumberPicker(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public int MinValue { get; set; }

        public int MaxValue { get; set; }

        public bool WrapSelectorWheel { get; set; }

        public string[] GetDisplayedValues() => _displayedValues;

        string[] _displayedValues;

        public void SetDisplayedValues(string[] displayedValues) => _displayedValues = displayedValues;

        public DescendantFocusability Focusability { get; set; }

        public IFormatter Formatter { get; private set; }

        public void SetFormatter(IFormatter formatter) => Formatter = formatter;

        /// <summary>Set by code, as on a phone, it tells no listener.</summary>
        public int Value
        {
            get => _value;
            // Out-of-range values are always clamped here. Android wraps them around when
            // WrapSelectorWheel is on.
            set => _value = Math.Max(MinValue, Math.Min(MaxValue, value));
        }

        /// <summary>The user turns the wheel to a value: the listeners are told of the change.</summary>
        public void Turn(int value)
        {
            var old = _value;
            Value = value;
            if (old != _value)
            {
                _listener?.OnValueChange(this, old, _value);
                ValueChanged?.Invoke(this, new ValueChangeEventArgs(this, old, _value));
            }
        }

        public event EventHandler<ValueChangeEventArgs> ValueChanged;

        public void SetOnValueChangedListener(IOnValueChangeListener onValueChangedListener) => _listener = onValueChangedListener;

        public interface IOnValueChangeListener : IJavaObject
        {
            void OnValueChange(NumberPicker picker, int oldVal, int newVal);
        }

        public interface IFormatter : IJavaObject
        {
            string Format(int value);
        }

        public class ValueChangeEventArgs : EventArgs
        {
            public ValueChangeEventArgs(NumberPicker picker, int oldVal, int newVal)
            {
                Picker = picker;
                OldVal = oldVal;
                NewVal = newVal;
            }

            public NumberPicker Picker { get; }

            public int OldVal { get; }

            public int NewVal { get; }
        }
    }

    public class DatePicker : FrameLayout
    {
        public DatePicker(Context context) : base(context)
        {
            var now = DateTime.Now;
            UpdateDate(now.Year, now.Month - 1, now.Day);
        }

        public DatePicker(Context context, IAttributeSet attrs) : this(context)
        {
        }

        protected DatePicker(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public int Year { get; private set; }

        /// <summary>Month, 0-based as on Android.</summary>
        public int Month { get; private set; }

        public int DayOfMonth { get; private set; }

        /// <summary>
        /// MinDate and MaxDate are stored but never limit the date here, unlike Android.
        /// </summary>
        public long MinDate { get; set; }

        public bool CalendarViewShown { get; set; } = true;

        public bool SpinnersShown { get; set; } = true;

        public long MaxDate { get; set; }

        public DateTime DateTime
        {
            get => new DateTime(Year, Month + 1, DayOfMonth);
            set => UpdateDate(value.Year, value.Month - 1, value.Day);
        }

        public event EventHandler<DateChangedEventArgs> DateChanged;

        public void UpdateDate(int year, int month, int dayOfMonth)
        {
            Year = year;
            Month = month;
            DayOfMonth = dayOfMonth;
            // DateChanged fires even when the date is unchanged.
            DateChanged?.Invoke(this, new DateChangedEventArgs(year, month, dayOfMonth));
        }

        /// <summary>
        /// The listener argument is ignored, so only the DateChanged event reports changes.
        /// </summary>
        public void Init(int year, int monthOfYear, int dayOfMonth, IOnDateChangedListener onDateChangedListener) => UpdateDate(year, monthOfYear, dayOfMonth);

        public interface IOnDateChangedListener : IJavaObject
        {
            void OnDateChanged(DatePicker view, int year, int monthOfYear, int dayOfMonth);
        }

        public class DateChangedEventArgs : EventArgs
        {
            public DateChangedEventArgs(int year, int monthOfYear, int dayOfMonth)
            {
                Year = year;
                MonthOfYear = monthOfYear;
                DayOfMonth = dayOfMonth;
            }

            public int Year { get; }

            public int MonthOfYear { get; }

            public int DayOfMonth { get; }
        }
    }

    public class TimePicker : FrameLayout
    {
        int _hour;
        int _minute;

        public TimePicker(Context context) : base(context)
        {
            var now = DateTime.Now;
            _hour = now.Hour;
            _minute = now.Minute;
        }

        public TimePicker(Context context, IAttributeSet attrs) : this(context)
        {
        }

        protected TimePicker(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public int Hour
        {
            get => _hour;
            set
            {
                _hour = value;
                TimeChanged?.Invoke(this, new TimeChangedEventArgs(_hour, _minute));
            }
        }

        public int Minute
        {
            get => _minute;
            set
            {
                _minute = value;
                TimeChanged?.Invoke(this, new TimeChangedEventArgs(_hour, _minute));
            }
        }

        public Java.Lang.Integer CurrentHour
        {
            get => new Java.Lang.Integer(Hour);
            set => Hour = value.IntValue();
        }

        public Java.Lang.Integer CurrentMinute
        {
            get => new Java.Lang.Integer(Minute);
            set => Minute = value.IntValue();
        }

        public bool Is24HourView { get; private set; }

        public void SetIs24HourView(Java.Lang.Boolean is24HourView) => Is24HourView = is24HourView.BooleanValue();

        public event EventHandler<TimeChangedEventArgs> TimeChanged;

        public class TimeChangedEventArgs : EventArgs
        {
            public TimeChangedEventArgs(int hourOfDay, int minute)
            {
                HourOfDay = hourOfDay;
                Minute = minute;
            }

            public int HourOfDay { get; }

            public int Minute { get; }
        }
    }

    public enum ToastLength
    {
        Short = 0,
        Long = 1,
    }

    /// <summary>A toast: showing it records its text for the host example.</summary>
    public class Toast : Java.Lang.Object
    {
        public Toast(Context context)
        {
            Context = context;
        }

        public Context Context { get; }

        public string Text { get; private set; }

        public ToastLength Duration { get; set; }

        public View View { get; set; }

        public static Toast MakeText(Context context, string text, [GeneratedEnum] ToastLength duration) => new Toast(context) { Text = text, Duration = duration };

        public static Toast MakeText(Context context, Java.Lang.ICharSequence text, [GeneratedEnum] ToastLength duration) => MakeText(context, text?.ToString(), duration);

        public static Toast MakeText(Context context, int resId, [GeneratedEnum] ToastLength duration) => MakeText(context, context.GetString(resId), duration);

        public void SetText(string s) => Text = s;

        public void SetText(int resId) => Text = Context.GetString(resId);

        /// <summary>
        /// The toast's gravity and offsets are ignored.
        /// </summary>
        public void SetGravity([GeneratedEnum] GravityFlags gravity, int xOffset, int yOffset)
        {
        }

        /// <summary>
        /// Nothing is displayed. The text, or a TextView view's text, is passed to
        /// ActivityThread.Current.Record under "toast".
        /// </summary>
        public void Show() => Android.App.ActivityThread.Current.Record("toast", null, Text ?? (View as TextView)?.Text);

        /// <summary>
        /// Cancel does nothing here.
        /// </summary>
        public void Cancel()
        {
        }
    }

    public class Space : View
    {
        public Space(Context context) : base(context)
        {
        }

        public Space(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }

    public class PopupMenu : Java.Lang.Object
    {
        /// <summary>
        /// The context and anchor are ignored.
        /// </summary>
        public PopupMenu(Context context, View anchor)
        {
            Menu = new Android.Views.Menu();
        }

        public IMenu Menu { get; }

        public MenuInflater MenuInflater => new MenuInflater(null);

        public event EventHandler<MenuItemClickEventArgs> MenuItemClick;

        /// <summary>
        /// Nothing is displayed. The item titles are joined with " | " and recorded under "popup".
        /// </summary>
        public void Show() => Android.App.ActivityThread.Current.Record("popup", null, string.Join(" | ", Enumerable.Range(0, Menu.Size()).Select(i => Menu.GetItem(i).TitleFormatted?.ToString())));

        public void Dismiss()
        {
        }

        /// <summary>
        /// This helper is not part of Android. It raises MenuItemClick with Handled set to true.
        /// </summary>
        public void Click(IMenuItem item) => MenuItemClick?.Invoke(this, new MenuItemClickEventArgs(true, item));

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
    }

    public class PopupWindow : Java.Lang.Object
    {
        public PopupWindow(View contentView, int width, int height, bool focusable)
        {
            // The width, height and focusable arguments are dropped here, while Android's
            // constructor applies them.
            ContentView = contentView;
        }

        public PopupWindow(Context context)
        {
        }

        public View ContentView { get; set; }

        public bool IsShowing { get; private set; }

        public bool OutsideTouchable { get; set; }

        public bool Focusable { get; set; }

        public int Width { get; set; }

        public int Height { get; set; }

        public void SetBackgroundDrawable(Drawable background)
        {
        }

        /// <summary>
        /// The show calls only set IsShowing, and the anchor, offsets and gravity are ignored.
        /// </summary>
        public void ShowAsDropDown(View anchor) => IsShowing = true;

        public void ShowAsDropDown(View anchor, int xoff, int yoff) => IsShowing = true;

        public void ShowAtLocation(View parent, GravityFlags gravity, int x, int y) => IsShowing = true;

        public void Dismiss() => IsShowing = false;
    }
}
