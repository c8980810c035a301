// Stand-in for Mono.Android written for this project: dialogs and platform fragments. A dialog
// records what it shows; the host example presses its buttons through ClickButton.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace Android.App
{
    public class Dialog : Java.Lang.Object, IDialogInterface, Window.ICallback, KeyEvent.ICallback
    {
        Window _window;
        View _content;

        public Dialog(Context context)
        {
            Context = context;
        }

        /// <summary>
        /// The theme id is ignored in this stub, unlike Android, which wraps the dialog's context
        /// in that theme.
        /// </summary>
        public Dialog(Context context, int themeResId) : this(context)
        {
        }

        protected Dialog(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public Context Context { get; }

        public Window Window => _window ?? (_window = new Window(Context));

        public bool IsShowing { get; private set; }

        public string TitleText { get; protected set; }

        public bool Cancelable { get; private set; } = true;

        /// <summary>Open dialogs, the newest last (the host example answers them).</summary>
        public static IReadOnlyList<Dialog> Open => _open.ToList();

        static readonly List<Dialog> _open = new List<Dialog>();

        public event EventHandler DismissEvent;

        public event EventHandler CancelEvent;

        public event EventHandler ShowEvent;

        public event EventHandler<DialogKeyEventArgs> KeyPress;

        IDialogInterfaceOnDismissListener _dismissListener;
        IDialogInterfaceOnCancelListener _cancelListener;
        IDialogInterfaceOnShowListener _showListener;

        bool _created;

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnStart()
        {
        }

        protected virtual void OnStop()
        {
        }

        public virtual void SetContentView(View view)
        {
            _content = view;
            Window.SetContentView(view);
        }

        public virtual void SetContentView(int layoutResID) => SetContentView(LayoutInflater.From(Context).Inflate(layoutResID, null));

        public View ContentView => _content;

        public virtual T FindViewById<T>(int id) where T : View => _content?.FindViewById<T>(id);

        public virtual View FindViewById(int id) => _content?.FindViewById(id);

        public virtual void SetTitle(int titleId) => TitleText = Context.GetString(titleId);

        public virtual void SetTitle(Java.Lang.ICharSequence title) => TitleText = title?.ToString();

        public void SetTitle(string title) => TitleText = title;

        public void SetCancelable(bool flag) => Cancelable = flag;

        /// <summary>
        /// The flag is dropped in this stub, while Android keeps it and cancels the dialog when the
        /// user touches outside it.
        /// </summary>
        public void SetCanceledOnTouchOutside(bool cancel)
        {
        }

        public void RequestWindowFeature(int featureId)
        {
        }

        public bool RequestWindowFeature(WindowFeatures featureId) => true;

        public void SetOnDismissListener(IDialogInterfaceOnDismissListener listener) => _dismissListener = listener;

        public void SetOnCancelListener(IDialogInterfaceOnCancelListener listener) => _cancelListener = listener;

        public void SetOnShowListener(IDialogInterfaceOnShowListener listener) => _showListener = listener;

        IDialogInterfaceOnKeyListener _keyListener;

        public void SetOnKeyListener(IDialogInterfaceOnKeyListener onKeyListener) => _keyListener = onKeyListener;

        protected virtual string DescribeForRecord() => TitleText;

        /// <summary>
        /// A dialog that is already showing is shown again here: it is recorded, added to Open a
        /// second time, and OnStart and the show listeners run again. Android's Show only makes an
        /// already showing dialog visible again and returns.
        /// </summary>
        public virtual void Show()
        {
            if (!_created)
            {
                _created = true;
                OnCreate(null);
            }
            IsShowing = true;
            lock (_open)
            {
                _open.Add(this);
            }
            OnStart();
            ActivityThread.Current.Record(GetType().Name, TitleText, DescribeForRecord());
            _showListener?.OnShow(this);
            ShowEvent?.Invoke(this, EventArgs.Empty);
        }

        public virtual void Hide() => IsShowing = false;

        public virtual void Dismiss()
        {
            if (!IsShowing)
            {
                return;
            }
            IsShowing = false;
            lock (_open)
            {
                _open.Remove(this);
            }
            OnStop();
            _dismissListener?.OnDismiss(this);
            DismissEvent?.Invoke(this, EventArgs.Empty);
        }

        public virtual void Cancel()
        {
            _cancelListener?.OnCancel(this);
            CancelEvent?.Invoke(this, EventArgs.Empty);
            Dismiss();
        }

        public virtual void OnBackPressed()
        {
            if (Cancelable)
            {
                Cancel();
            }
        }

        public virtual bool OnKeyDown([GeneratedEnum] Keycode keyCode, KeyEvent e)
        {
            if (_keyListener != null && _keyListener.OnKey(this, keyCode, e))
            {
                return true;
            }
            var args = new DialogKeyEventArgs(true, keyCode, e);
            KeyPress?.Invoke(this, args);
            return args.Handled;
        }

        public virtual bool OnKeyUp([GeneratedEnum] Keycode keyCode, KeyEvent e) => false;

        public virtual bool OnKeyLongPress([GeneratedEnum] Keycode keyCode, KeyEvent e) => false;

        public virtual bool OnKeyMultiple([GeneratedEnum] Keycode keyCode, int repeatCount, KeyEvent e) => false;

        /// <summary>
        /// Every key event goes to OnKeyDown here, whatever its action. Android sends key-up events
        /// to OnKeyUp.
        /// </summary>
        public virtual bool DispatchKeyEvent(KeyEvent e) => OnKeyDown(e.KeyCode, e);

        public virtual bool DispatchTouchEvent(MotionEvent ev) => false;

        public virtual void OnAttachedToWindow()
        {
        }

        public virtual void OnDetachedFromWindow()
        {
        }

        public virtual void OnWindowFocusChanged(bool hasFocus)
        {
        }

        public virtual void OnContentChanged()
        {
        }

        public virtual bool OnCreateOptionsMenu(IMenu menu) => false;

        public virtual bool OnOptionsItemSelected(IMenuItem item) => false;
    }

    public class DialogKeyEventArgs : EventArgs
    {
        public DialogKeyEventArgs(bool handled, Keycode keyCode, KeyEvent e)
        {
            // The handled argument is ignored and Handled always starts false in this stub. The
            // Xamarin class keeps the value passed in.
            Handled = false;
            KeyCode = keyCode;
            Event = e;
        }

        public bool Handled { get; set; }

        public Keycode KeyCode { get; }

        public KeyEvent Event { get; }
    }

    /// <summary>A dialog with title, message, items and up to three buttons.</summary>
    public class AlertDialog : Dialog
    {
        readonly Dictionary<int, Button> _buttons = new Dictionary<int, Button>();
        readonly Dictionary<int, Action<int>> _handlers = new Dictionary<int, Action<int>>();

        protected AlertDialog(Context context) : base(context)
        {
        }

        protected AlertDialog(Context context, int themeResId) : base(context, themeResId)
        {
        }

        public string MessageText { get; private set; }

        public string[] Items { get; private set; }

        public bool[] CheckedItems { get; private set; }

        public int CheckedItem { get; private set; } = -1;

        internal Action<int> ItemHandler { get; set; }

        internal Action<int, bool> MultiChoiceHandler { get; set; }

        public ListView ListView { get; private set; }

        public View CustomView { get; private set; }

        public void SetMessage(string message) => MessageText = message;

        public void SetMessage(Java.Lang.ICharSequence message) => MessageText = message?.ToString();

        public void SetView(View view)
        {
            CustomView = view;
            SetContentView(view);
        }

        public void SetButton(int whichButton, string text, EventHandler<DialogClickEventArgs> handler)
        {
            SetButtonInternal(whichButton, text, which => handler?.Invoke(this, new DialogClickEventArgs(which)));
        }

        public void SetButton(string text, EventHandler<DialogClickEventArgs> handler) => SetButton(DialogInterface.ButtonPositive, text, handler);

        public void SetButton2(string text, EventHandler<DialogClickEventArgs> handler) => SetButton(DialogInterface.ButtonNegative, text, handler);

        public void SetButton3(string text, EventHandler<DialogClickEventArgs> handler) => SetButton(DialogInterface.ButtonNeutral, text, handler);

        internal void SetButtonInternal(int whichButton, string text, Action<int> handler)
        {
            var button = new Button(Context) { Text = text };
            button.Click += (s, e) =>
            {
                handler?.Invoke(whichButton);
                Dismiss();
            };
            _buttons[whichButton] = button;
            _handlers[whichButton] = handler;
        }

        internal void SetItems(string[] items, int checkedItem, bool[] checkedItems)
        {
            Items = items;
            CheckedItem = checkedItem;
            CheckedItems = checkedItems;
            ListView = new ListView(Context);
        }

        public Button GetButton(int whichButton)
        {
            Button button;
            if (!_buttons.TryGetValue(whichButton, out button))
            {
                button = new Button(Context) { Visibility = ViewStates.Gone };
                _buttons[whichButton] = button;
            }
            return button;
        }

        /// <summary>Presses a button (DialogInterface.ButtonPositive, ...), as the user does.</summary>
        public void ClickButton(int whichButton) => GetButton(whichButton).PerformClick();

        /// <summary>Picks an item of the list, as the user does.</summary>
        public void ClickItem(int which)
        {
            if (MultiChoiceHandler != null && CheckedItems != null)
            {
                CheckedItems[which] = !CheckedItems[which];
                MultiChoiceHandler(which, CheckedItems[which]);
                return;
            }
            CheckedItem = which;
            ItemHandler?.Invoke(which);
            // A list without buttons of its own closes once an item is chosen (a button only
            // looked at, as GetButton gives, is none).
            if (_handlers.Count == 0)
            {
                Dismiss();
            }
        }

        protected override string DescribeForRecord()
        {
            var parts = new List<string>();
            if (!string.IsNullOrEmpty(MessageText))
            {
                parts.Add(MessageText);
            }
            if (Items != null)
            {
                parts.Add("items: " + string.Join(" | ", Items));
            }
            var buttons = _buttons.Where(b => b.Value.Visibility == ViewStates.Visible && b.Value.Text != null).Select(b => b.Value.Text).ToList();
            if (buttons.Count > 0)
            {
                parts.Add("buttons: " + string.Join(" | ", buttons));
            }
            return string.Join("; ", parts);
        }

        public class Builder : Java.Lang.Object
        {
            readonly Context _context;
            string _title;
            string _message;
            View _view;
            bool _cancelable = true;
            string[] _items;
            int _checkedItem = -1;
            bool[] _checkedItems;
            Action<int> _itemHandler;
            Action<int, bool> _multiHandler;
            IDialogInterfaceOnDismissListener _dismissListener;
            IDialogInterfaceOnCancelListener _cancelListener;
            readonly List<Tuple<int, string, Action<int>>> _buttons = new List<Tuple<int, string, Action<int>>>();

            public Builder(Context context)
            {
                _context = context;
            }

            /// <summary>
            /// The theme id is dropped by this stub's builder, while Android builds the dialog with
            /// that theme.
            /// </summary>
            public Builder(Context context, int themeResId) : this(context)
            {
            }

            public Context Context => _context;

            public Builder SetTitle(string title)
            {
                _title = title;
                return this;
            }

            public Builder SetTitle(int titleId) => SetTitle(_context.GetString(titleId));

            public Builder SetTitle(Java.Lang.ICharSequence title) => SetTitle(title?.ToString());

            public Builder SetMessage(string message)
            {
                _message = message;
                return this;
            }

            public Builder SetMessage(int messageId) => SetMessage(_context.GetString(messageId));

            public Builder SetMessage(Java.Lang.ICharSequence message) => SetMessage(message?.ToString());

            public Builder SetView(View view)
            {
                _view = view;
                return this;
            }

            public Builder SetView(int layoutResId) => SetView(LayoutInflater.From(_context).Inflate(layoutResId, null));

            /// <summary>
            /// Both SetIcon overloads only return the builder and keep no icon, while Android shows
            /// the icon in the dialog's title.
            /// </summary>
            public Builder SetIcon(int iconId) => this;

            public Builder SetIcon(Android.Graphics.Drawables.Drawable icon) => this;

            /// <summary>
            /// The custom title view is dropped in this stub, while Android puts it in place of the
            /// title.
            /// </summary>
            public Builder SetCustomTitle(View customTitleView) => this;

            public Builder SetCancelable(bool cancelable)
            {
                _cancelable = cancelable;
                return this;
            }

            Builder Button(int which, string text, Action<int> handler)
            {
                _buttons.Add(Tuple.Create(which, text, handler));
                return this;
            }

            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) => Button(DialogInterface.ButtonPositive, text, null).Handler(DialogInterface.ButtonPositive, handler);

            public Builder SetPositiveButton(int textId, EventHandler<DialogClickEventArgs> handler) => SetPositiveButton(_context.GetString(textId), handler);

            public Builder SetPositiveButton(string text, IDialogInterfaceOnClickListener listener) => Button(DialogInterface.ButtonPositive, text, null).Listener(DialogInterface.ButtonPositive, listener);

            public Builder SetPositiveButton(int textId, IDialogInterfaceOnClickListener listener) => SetPositiveButton(_context.GetString(textId), listener);

            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) => Button(DialogInterface.ButtonNegative, text, null).Handler(DialogInterface.ButtonNegative, handler);

            public Builder SetNegativeButton(int textId, EventHandler<DialogClickEventArgs> handler) => SetNegativeButton(_context.GetString(textId), handler);

            public Builder SetNegativeButton(string text, IDialogInterfaceOnClickListener listener) => Button(DialogInterface.ButtonNegative, text, null).Listener(DialogInterface.ButtonNegative, listener);

            public Builder SetNegativeButton(int textId, IDialogInterfaceOnClickListener listener) => SetNegativeButton(_context.GetString(textId), listener);

            public Builder SetNeutralButton(string text, EventHandler<DialogClickEventArgs> handler) => Button(DialogInterface.ButtonNeutral, text, null).Handler(DialogInterface.ButtonNeutral, handler);

            public Builder SetNeutralButton(int textId, EventHandler<DialogClickEventArgs> handler) => SetNeutralButton(_context.GetString(textId), handler);

            public Builder SetNeutralButton(string text, IDialogInterfaceOnClickListener listener) => Button(DialogInterface.ButtonNeutral, text, null).Listener(DialogInterface.ButtonNeutral, listener);

            AlertDialog _built;

            Builder Handler(int which, EventHandler<DialogClickEventArgs> handler)
            {
                var index = _buttons.FindLastIndex(b => b.Item1 == which);
                _buttons[index] = Tuple.Create<int, string, Action<int>>(which, _buttons[index].Item2, w => handler?.Invoke(_built, new DialogClickEventArgs(w)));
                return this;
            }

            Builder Listener(int which, IDialogInterfaceOnClickListener listener)
            {
                var index = _buttons.FindLastIndex(b => b.Item1 == which);
                _buttons[index] = Tuple.Create<int, string, Action<int>>(which, _buttons[index].Item2, w => listener?.OnClick(_built, w));
                return this;
            }

            public Builder SetItems(string[] items, EventHandler<DialogClickEventArgs> handler)
            {
                _items = items;
                _itemHandler = w => handler?.Invoke(_built, new DialogClickEventArgs(w));
                return this;
            }

            public Builder SetItems(Java.Lang.ICharSequence[] items, EventHandler<DialogClickEventArgs> handler) => SetItems(items.Select(i => i?.ToString()).ToArray(), handler);

            public Builder SetItems(string[] items, IDialogInterfaceOnClickListener listener)
            {
                _items = items;
                _itemHandler = w => listener?.OnClick(_built, w);
                return this;
            }

            public Builder SetSingleChoiceItems(string[] items, int checkedItem, EventHandler<DialogClickEventArgs> handler)
            {
                _items = items;
                _checkedItem = checkedItem;
                _itemHandler = w => handler?.Invoke(_built, new DialogClickEventArgs(w));
                return this;
            }

            public Builder SetSingleChoiceItems(Java.Lang.ICharSequence[] items, int checkedItem, EventHandler<DialogClickEventArgs> handler) => SetSingleChoiceItems(items.Select(i => i?.ToString()).ToArray(), checkedItem, handler);

            /// <summary>
            /// The adapter is read once into strings through each item's ToString, and its views
            /// are never used. Android builds the list rows from the adapter itself.
            /// </summary>
            public Builder SetSingleChoiceItems(IListAdapter adapter, int checkedItem, EventHandler<DialogClickEventArgs> handler)
            {
                var items = new List<string>();
                for (var i = 0; i < adapter.Count; i++)
                {
                    items.Add(adapter.GetItem(i)?.ToString());
                }
                return SetSingleChoiceItems(items.ToArray(), checkedItem, handler);
            }

            public Builder SetMultiChoiceItems(string[] items, bool[] checkedItems, EventHandler<DialogMultiChoiceClickEventArgs> handler)
            {
                _items = items;
                _checkedItems = checkedItems ?? new bool[items.Length];
                _multiHandler = (w, c) => handler?.Invoke(_built, new DialogMultiChoiceClickEventArgs(w, c));
                return this;
            }

            public Builder SetAdapter(IListAdapter adapter, EventHandler<DialogClickEventArgs> handler) => SetSingleChoiceItems(adapter, -1, handler);

            public Builder SetOnDismissListener(IDialogInterfaceOnDismissListener listener)
            {
                _dismissListener = listener;
                return this;
            }

            public Builder SetOnCancelListener(IDialogInterfaceOnCancelListener listener)
            {
                _cancelListener = listener;
                return this;
            }

            /// <summary>The dialog Create fills (a support-library builder makes its own AlertDialog).</summary>
            protected virtual AlertDialog NewDialog(Context context) => new AlertDialog(context);

            public virtual AlertDialog Create()
            {
                var dialog = NewDialog(_context);
                _built = dialog;
                dialog.SetTitle(_title);
                dialog.SetMessage(_message);
                dialog.SetCancelable(_cancelable);
                if (_view != null)
                {
                    dialog.SetView(_view);
                }
                if (_items != null)
                {
                    dialog.SetItems(_items, _checkedItem, _checkedItems);
                    dialog.ItemHandler = _itemHandler;
                    dialog.MultiChoiceHandler = _multiHandler;
                }
                foreach (var button in _buttons)
                {
                    dialog.SetButtonInternal(button.Item1, button.Item2, button.Item3);
                }
                if (_dismissListener != null)
                {
                    dialog.SetOnDismissListener(_dismissListener);
                }
                if (_cancelListener != null)
                {
                    dialog.SetOnCancelListener(_cancelListener);
                }
                return dialog;
            }

            public virtual AlertDialog Show()
            {
                var dialog = Create();
                dialog.Show();
                return dialog;
            }
        }
    }

    public class DialogMultiChoiceClickEventArgs : EventArgs
    {
        public DialogMultiChoiceClickEventArgs(int which, bool isChecked)
        {
            Which = which;
            IsChecked = isChecked;
        }

        public int Which { get; }

        public bool IsChecked { get; }
    }

    public class ProgressDialog : AlertDialog
    {
        public ProgressDialog(Context context) : base(context)
        {
        }

        public bool Indeterminate { get; set; }

        public int Max { get; set; } = 100;

        public int Progress { get; set; }

        /// <summary>
        /// The style is ignored in this stub, while Android switches between a spinner and a
        /// horizontal bar.
        /// </summary>
        public void SetProgressStyle(ProgressDialogStyle style)
        {
        }

        public static ProgressDialog Show(Context context, string title, string message)
        {
            var dialog = new ProgressDialog(context);
            dialog.SetTitle(title);
            dialog.SetMessage(message);
            dialog.Show();
            return dialog;
        }
    }

    public enum ProgressDialogStyle
    {
        Spinner = 0,
        Horizontal = 1,
    }

    /// <summary>A date dialog: the host example sets the date and presses OK with Pick.</summary>
    public class DatePickerDialog : AlertDialog
    {
        readonly EventHandler<DateSetEventArgs> _callBack;

        public DatePickerDialog(Context context, EventHandler<DateSetEventArgs> callBack, int year, int monthOfYear, int dayOfMonth) : base(context)
        {
            _callBack = callBack;
            DatePicker = new DatePicker(context);
            DatePicker.UpdateDate(year, monthOfYear, dayOfMonth);
            // The button labels are fixed English text here, while Android takes them from its own
            // localized resources.
            SetButtonInternal(DialogInterface.ButtonPositive, "OK", w => _callBack?.Invoke(this, new DateSetEventArgs(DatePicker.Year, DatePicker.Month, DatePicker.DayOfMonth)));
            SetButtonInternal(DialogInterface.ButtonNegative, "Cancel", null);
        }

        /// <summary>
        /// The theme id is ignored here, as it is in the listener overload below, while Android
        /// applies it.
        /// </summary>
        public DatePickerDialog(Context context, int theme, EventHandler<DateSetEventArgs> callBack, int year, int monthOfYear, int dayOfMonth) : this(context, callBack, year, monthOfYear, dayOfMonth)
        {
        }

        public DatePickerDialog(Context context, IOnDateSetListener listener, int year, int month, int dayOfMonth) : this(context, (EventHandler<DateSetEventArgs>)null, year, month, dayOfMonth)
        {
            SetButtonInternal(DialogInterface.ButtonPositive, "OK", w => listener?.OnDateSet(DatePicker, DatePicker.Year, DatePicker.Month, DatePicker.DayOfMonth));
        }

        public DatePickerDialog(Context context, int themeResId, IOnDateSetListener listener, int year, int monthOfYear, int dayOfMonth) : this(context, listener, year, monthOfYear, dayOfMonth)
        {
        }

        public interface IOnDateSetListener : IJavaObject
        {
            void OnDateSet(DatePicker view, int year, int month, int dayOfMonth);
        }

        public DatePicker DatePicker { get; }

        public void UpdateDate(int year, int month, int dayOfMonth) => DatePicker.UpdateDate(year, month, dayOfMonth);

        public class DateSetEventArgs : EventArgs
        {
            public DateSetEventArgs(int year, int monthOfYear, int dayOfMonth)
            {
                Year = year;
                MonthOfYear = monthOfYear;
                DayOfMonth = dayOfMonth;
            }

            public int Year { get; }

            public int MonthOfYear { get; }

            public int DayOfMonth { get; }

            public DateTime Date => new DateTime(Year, MonthOfYear + 1, DayOfMonth);
        }
    }

    /// <summary>A time dialog: the host example sets the time and presses OK.</summary>
    public class TimePickerDialog : AlertDialog
    {
        readonly EventHandler<TimeSetEventArgs> _callBack;

        /// <summary>
        /// is24HourView is ignored here, so the picker's 12 or 24 hour mode is never set. Android
        /// passes it on to the TimePicker.
        /// </summary>
        public TimePickerDialog(Context context, EventHandler<TimeSetEventArgs> callBack, int hourOfDay, int minute, bool is24HourView) : base(context)
        {
            _callBack = callBack;
            TimePicker = new TimePicker(context) { Hour = hourOfDay, Minute = minute };
            SetButtonInternal(DialogInterface.ButtonPositive, "OK", w => _callBack?.Invoke(this, new TimeSetEventArgs(TimePicker.Hour, TimePicker.Minute)));
            SetButtonInternal(DialogInterface.ButtonNegative, "Cancel", null);
        }

        public TimePickerDialog(Context context, int themeResId, EventHandler<TimeSetEventArgs> callBack, int hourOfDay, int minute, bool is24HourView) : this(context, callBack, hourOfDay, minute, is24HourView)
        {
        }

        public TimePickerDialog(Context context, IOnTimeSetListener listener, int hourOfDay, int minute, bool is24HourView) : this(context, (EventHandler<TimeSetEventArgs>)null, hourOfDay, minute, is24HourView)
        {
            SetButtonInternal(DialogInterface.ButtonPositive, "OK", w => listener?.OnTimeSet(TimePicker, TimePicker.Hour, TimePicker.Minute));
        }

        public TimePickerDialog(Context context, int themeResId, IOnTimeSetListener listener, int hourOfDay, int minute, bool is24HourView) : this(context, listener, hourOfDay, minute, is24HourView)
        {
        }

        public interface IOnTimeSetListener : IJavaObject
        {
            void OnTimeSet(TimePicker view, int hourOfDay, int minute);
        }

        public TimePicker TimePicker { get; }

        public void UpdateTime(int hourOfDay, int minuteOfHour)
        {
            TimePicker.Hour = hourOfDay;
            TimePicker.Minute = minuteOfHour;
        }

        public class TimeSetEventArgs : EventArgs
        {
            public TimeSetEventArgs(int hourOfDay, int minute)
            {
                HourOfDay = hourOfDay;
                Minute = minute;
            }

            public int HourOfDay { get; }

            public int Minute { get; }
        }
    }

    /// <summary>Platform fragment (android.app.Fragment).</summary>
    public class Fragment : Java.Lang.Object, IFragmentLifecycle, View.IOnCreateContextMenuListener
    {
        public Fragment()
        {
        }

        protected Fragment(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public Activity Activity { get; internal set; }

        public Context Context => Activity;

        public Bundle Arguments { get; set; }

        public View View { get; private set; }

        public string Tag { get; internal set; }

        public int Id { get; internal set; }

        public bool IsAdded => Activity != null;

        public bool IsVisible => IsAdded && View != null;

        public bool IsResumed { get; private set; }

        /// <summary>
        /// Here this is true for any fragment without an activity, even one never added. In Android
        /// it is true only after a detach transaction.
        /// </summary>
        public bool IsDetached => Activity == null;

        public bool IsRemoving { get; internal set; }

        public bool RetainInstance { get; set; }

        public FragmentManager FragmentManager => Activity?.FragmentManager;

        /// <summary>
        /// This gives back the activity's own manager in this stub. Android gives each fragment a
        /// separate manager for its nested fragments.
        /// </summary>
        public FragmentManager ChildFragmentManager => Activity?.FragmentManager;

        public Android.Content.Res.Resources Resources => Activity?.Resources ?? ActivityThread.Current.Resources;

        public string GetString(int resId) => Resources.GetString(resId);

        public virtual void OnAttach(Context context)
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

        public virtual void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
        }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
        }

        public virtual void OnCreateContextMenu(IContextMenu menu, View v, IContextMenuContextMenuInfo menuInfo)
        {
        }

        public void StartActivity(Intent intent) => Activity.StartActivity(intent);

        public void StartActivityForResult(Intent intent, int requestCode) => Activity.StartActivityForResult(intent, requestCode);

        internal void PerformAttach(Activity activity, ViewGroup container)
        {
            Activity = activity;
            OnAttach(activity);
            OnCreate(null);
            PerformCreateDialog();
            View = OnCreateView(LayoutInflater.From(activity), container, null);
            if (View != null)
            {
                container?.AddView(View);
                OnViewCreated(View, null);
            }
            if (activity.IsStarted || activity.IsResumed)
            {
                OnActivityCreated(null);
                OnStart();
            }
            if (activity.IsResumed)
            {
                OnResume();
                IsResumed = true;
            }
        }

        /// <summary>A dialog fragment makes its dialog here, before its view and OnActivityCreated, as Android does.</summary>
        internal virtual void PerformCreateDialog()
        {
        }

        internal void PerformRemove(ViewGroup container)
        {
            if (IsResumed)
            {
                OnPause();
                IsResumed = false;
            }
            OnStop();
            if (View != null)
            {
                container?.RemoveView(View);
                OnDestroyView();
                View = null;
            }
            OnDestroy();
            OnDetach();
            Activity = null;
        }

        void IFragmentLifecycle.PerformActivityCreated(Bundle savedInstanceState) => OnActivityCreated(savedInstanceState);

        void IFragmentLifecycle.PerformStart() => OnStart();

        void IFragmentLifecycle.PerformResume()
        {
            OnResume();
            IsResumed = true;
        }

        void IFragmentLifecycle.PerformPause()
        {
            OnPause();
            IsResumed = false;
        }

        void IFragmentLifecycle.PerformStop() => OnStop();

        void IFragmentLifecycle.PerformDestroy()
        {
            OnDestroyView();
            OnDestroy();
            OnDetach();
        }
    }

    public class DialogFragment : Fragment
    {
        public Dialog Dialog { get; private set; }

        /// <summary>
        /// This flag is never passed to the Dialog in this stub. Android's DialogFragment applies
        /// it to its dialog with SetCancelable.
        /// </summary>
        public bool Cancelable { get; set; } = true;

        public virtual Dialog OnCreateDialog(Bundle savedInstanceState) => new Dialog(Activity);

        internal override void PerformCreateDialog()
        {
            Dialog = OnCreateDialog(null);
        }

        public virtual void Show(FragmentManager manager, string tag)
        {
            manager.BeginTransaction().Add(this, tag).Commit();
            var view = View;
            if (view != null)
            {
                Dialog.SetContentView(view);
            }
            Dialog.Show();
        }

        public virtual void Dismiss()
        {
            Dialog?.Dismiss();
            FragmentManager?.BeginTransaction().Remove(this).Commit();
        }
    }

    /// <summary>Keeps the platform fragments of an activity, and their back stack.</summary>
    public class FragmentManager : Java.Lang.Object
    {
        readonly Activity _activity;
        readonly List<Fragment> _added = new List<Fragment>();
        readonly Stack<List<Action>> _backStack = new Stack<List<Action>>();

        internal FragmentManager(Activity activity)
        {
            _activity = activity;
        }

        internal IEnumerable<Fragment> Added => _added.ToList();

        public IList<Fragment> Fragments => _added.ToList();

        public int BackStackEntryCount => _backStack.Count;

        public FragmentTransaction BeginTransaction() => new FragmentTransaction(this);

        public Fragment FindFragmentByTag(string tag) => _added.LastOrDefault(f => f.Tag == tag);

        public Fragment FindFragmentById(int id) => _added.LastOrDefault(f => f.Id == id);

        /// <summary>
        /// Commit runs its operations at once in this stub, so nothing is ever pending and false is
        /// always returned.
        /// </summary>
        public bool ExecutePendingTransactions() => false;

        /// <summary>
        /// The newest entry is undone right away, with its undo steps run in reverse order. Android
        /// schedules the pop to run later on the main thread.
        /// </summary>
        public void PopBackStack()
        {
            if (_backStack.Count > 0)
            {
                foreach (var undo in Enumerable.Reverse(_backStack.Pop()))
                {
                    undo();
                }
            }
        }

        public bool PopBackStackImmediate()
        {
            var had = _backStack.Count > 0;
            PopBackStack();
            return had;
        }

        ViewGroup Container(int id) => id == 0 ? null : _activity.FindViewById<ViewGroup>(id);

        internal void Add(int containerId, Fragment fragment, string tag, List<Action> undo)
        {
            fragment.Tag = tag;
            fragment.Id = containerId;
            _added.Add(fragment);
            fragment.PerformAttach(_activity, Container(containerId));
            undo?.Add(() => Remove(fragment, null));
        }

        internal void Remove(Fragment fragment, List<Action> undo)
        {
            if (_added.Remove(fragment))
            {
                fragment.PerformRemove(Container(fragment.Id));
                var id = fragment.Id;
                var tag = fragment.Tag;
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

        internal void PushBackStack(List<Action> undo) => _backStack.Push(undo);
    }

    public class FragmentTransaction : Java.Lang.Object
    {
        readonly FragmentManager _manager;
        readonly List<Action<List<Action>>> _operations = new List<Action<List<Action>>>();
        bool _addToBackStack;

        internal FragmentTransaction(FragmentManager manager)
        {
            _manager = manager;
        }

        public FragmentTransaction Add(int containerViewId, Fragment fragment)
        {
            _operations.Add(u => _manager.Add(containerViewId, fragment, null, u));
            return this;
        }

        public FragmentTransaction Add(int containerViewId, Fragment fragment, string tag)
        {
            _operations.Add(u => _manager.Add(containerViewId, fragment, tag, u));
            return this;
        }

        public FragmentTransaction Add(Fragment fragment, string tag)
        {
            _operations.Add(u => _manager.Add(0, fragment, tag, u));
            return this;
        }

        public FragmentTransaction Replace(int containerViewId, Fragment fragment)
        {
            _operations.Add(u => _manager.Replace(containerViewId, fragment, null, u));
            return this;
        }

        public FragmentTransaction Replace(int containerViewId, Fragment fragment, string tag)
        {
            _operations.Add(u => _manager.Replace(containerViewId, fragment, tag, u));
            return this;
        }

        public FragmentTransaction Remove(Fragment fragment)
        {
            _operations.Add(u => _manager.Remove(fragment, u));
            return this;
        }

        /// <summary>
        /// The name is dropped here, so entries cannot be popped by name as in Android.
        /// </summary>
        public FragmentTransaction AddToBackStack(string name)
        {
            _addToBackStack = true;
            return this;
        }

        /// <summary>
        /// The animation and transition settings are ignored in this stub, while Android plays them
        /// when the transaction runs.
        /// </summary>
        public FragmentTransaction SetCustomAnimations(int enter, int exit) => this;

        public FragmentTransaction SetCustomAnimations(int enter, int exit, int popEnter, int popExit) => this;

        public FragmentTransaction SetTransition(int transit) => this;

        /// <summary>
        /// The operations run right away, in the order they were added. Android's Commit schedules
        /// them for later, and only CommitNow runs them at once.
        /// </summary>
        public int Commit()
        {
            var undo = new List<Action>();
            foreach (var operation in _operations)
            {
                operation(undo);
            }
            if (_addToBackStack)
            {
                _manager.PushBackStack(undo);
            }
            // This is always 0 here. Android returns the back stack entry id when AddToBackStack
            // was called, and a negative number otherwise.
            return 0;
        }

        public int CommitAllowingStateLoss() => Commit();

        /// <summary>
        /// This runs even after AddToBackStack, which Android's CommitNow rejects with an
        /// exception.
        /// </summary>
        public void CommitNow() => Commit();
    }
}
