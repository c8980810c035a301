// Stand-in for Mono.Android written for this project: adapters and adapter views. An adapter view
// builds the rows its adapter gives it; picking a row raises the item events.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Database;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    /// <summary>
    /// Imitates Android adapters and adapter views: an adapter view registers an observer on its
    /// adapter, and every change rebuilds one child for every row by calling GetView, reusing the
    /// old child at the same index as convertView; taps and selections then go straight to the
    /// listeners and events, and the spinner picks its first row in a posted callback.
    /// </summary>
    public interface IAdapter : IJavaObject
    {
        int Count { get; }

        bool HasStableIds { get; }

        bool IsEmpty { get; }

        int ViewTypeCount { get; }

        Java.Lang.Object GetItem(int position);

        long GetItemId(int position);

        int GetItemViewType(int position);

        View GetView(int position, View convertView, ViewGroup parent);

        void RegisterDataSetObserver(DataSetObserver observer);

        void UnregisterDataSetObserver(DataSetObserver observer);
    }

    public interface IListAdapter : IAdapter
    {
        bool AreAllItemsEnabled();

        bool IsEnabled(int position);
    }

    public interface ISpinnerAdapter : IAdapter
    {
        View GetDropDownView(int position, View convertView, ViewGroup parent);
    }

    public interface IFilterable : IJavaObject
    {
        Filter Filter { get; }
    }

    public abstract class BaseAdapter : Java.Lang.Object, IListAdapter, ISpinnerAdapter
    {
        readonly List<DataSetObserver> _observers = new List<DataSetObserver>();

        protected BaseAdapter()
        {
        }

        protected BaseAdapter(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public abstract int Count { get; }

        public virtual bool HasStableIds => false;

        public virtual bool IsEmpty => Count == 0;

        public virtual int ViewTypeCount => 1;

        public abstract Java.Lang.Object GetItem(int position);

        public abstract long GetItemId(int position);

        public virtual int GetItemViewType(int position) => 0;

        public abstract View GetView(int position, View convertView, ViewGroup parent);

        public virtual View GetDropDownView(int position, View convertView, ViewGroup parent) => GetView(position, convertView, parent);

        public virtual bool AreAllItemsEnabled() => true;

        public virtual bool IsEnabled(int position) => true;

        /// <summary>
        /// Accepts duplicate and unknown observers silently; the platform throws when an observer
        /// is registered twice or unregistered without being registered.
        /// </summary>
        public virtual void RegisterDataSetObserver(DataSetObserver observer) => _observers.Add(observer);

        public virtual void UnregisterDataSetObserver(DataSetObserver observer) => _observers.Remove(observer);

        public virtual void NotifyDataSetChanged()
        {
            foreach (var observer in _observers.ToList())
            {
                observer.OnChanged();
            }
        }

        public virtual void NotifyDataSetInvalidated()
        {
            foreach (var observer in _observers.ToList())
            {
                observer.OnInvalidated();
            }
        }
    }

    public abstract class BaseAdapter<T> : BaseAdapter
    {
        protected BaseAdapter()
        {
        }

        protected BaseAdapter(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public abstract T this[int position] { get; }

        public override Java.Lang.Object GetItem(int position)
        {
            object item = this[position];
            return item as Java.Lang.Object ?? (item == null ? null : new JavaObjectWrapper(item));
        }
    }

    /// <summary>An adapter over a list: each row is a text view showing the item's text.</summary>
    public class ArrayAdapter : BaseAdapter, IFilterable
    {
        readonly Context _context;
        readonly int _resource;
        readonly List<object> _items;

        public ArrayAdapter(Context context, int textViewResourceId)
        {
            _context = context;
            _resource = textViewResourceId;
            _items = new List<object>();
        }

        public ArrayAdapter(Context context, int textViewResourceId, System.Collections.IList objects)
        {
            _context = context;
            _resource = textViewResourceId;
            _items = objects.Cast<object>().ToList();
        }

        public ArrayAdapter(Context context, int textViewResourceId, Java.Lang.Object[] objects) : this(context, textViewResourceId, (System.Collections.IList)objects)
        {
        }

        public Context Context => _context;

        public override int Count => _items.Count;

        protected object RawItem(int position) => _items[position];

        public override Java.Lang.Object GetItem(int position)
        {
            var item = _items[position];
            return item as Java.Lang.Object ?? (item is string s ? new Java.Lang.String(s) : item == null ? null : (Java.Lang.Object)new JavaObjectWrapper(item));
        }

        public override long GetItemId(int position) => position;

        public void Add(Java.Lang.Object @object)
        {
            _items.Add(@object);
            NotifyDataSetChanged();
        }

        public void Clear()
        {
            _items.Clear();
            NotifyDataSetChanged();
        }

        public void AddAll(System.Collections.ICollection collection)
        {
            _items.AddRange(collection.Cast<object>());
            NotifyDataSetChanged();
        }

        public void Remove(Java.Lang.Object @object)
        {
            _items.Remove(@object);
            NotifyDataSetChanged();
        }

        public int GetPosition(Java.Lang.Object item) => _items.IndexOf(item);

        public void SetDropDownViewResource(int resource)
        {
        }

        /// <summary>
        /// The resource passed to the constructor is ignored: every row is a plain TextView with
        /// the item's ToString text, where the platform inflates that layout.
        /// </summary>
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var view = convertView as TextView ?? new TextView(_context);
            view.Text = _items[position]?.ToString();
            return view;
        }

        /// <summary>
        /// Returns a new filter on every read, while the platform keeps one per adapter.
        /// </summary>
        public virtual Filter Filter => new ArrayFilter(this);

        sealed class ArrayFilter : Filter
        {
            readonly ArrayAdapter _adapter;

            public ArrayFilter(ArrayAdapter adapter)
            {
                _adapter = adapter;
            }

            protected override FilterResults PerformFiltering(Java.Lang.ICharSequence constraint)
            {
                var text = constraint?.ToString() ?? string.Empty;
                var values = _adapter._items.Where(i => (i?.ToString() ?? string.Empty).StartsWith(text, StringComparison.OrdinalIgnoreCase)).ToList();
                return new FilterResults { Count = values.Count, Values = new JavaObjectWrapper(values) };
            }

            /// <summary>
            /// Matches are counted but not shown: the adapter keeps all its items and only notifies
            /// observers, whereas the platform adapter then lists only the matching items.
            /// </summary>
            protected override void PublishResults(Java.Lang.ICharSequence constraint, FilterResults results) => _adapter.NotifyDataSetChanged();
        }
    }

    public class ArrayAdapter<T> : ArrayAdapter
    {
        public ArrayAdapter(Context context, int textViewResourceId) : base(context, textViewResourceId)
        {
        }

        public ArrayAdapter(Context context, int textViewResourceId, IList<T> objects) : base(context, textViewResourceId, objects.ToList())
        {
        }

        public ArrayAdapter(Context context, int textViewResourceId, T[] objects) : base(context, textViewResourceId, objects.ToList())
        {
        }

        public new T GetItem(int position) => (T)RawItem(position);
    }

    /// <summary>Filters an adapter's items for a text (auto-complete suggestions).</summary>
    public abstract class Filter : Java.Lang.Object
    {
        protected Filter()
        {
        }

        protected Filter(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        protected abstract FilterResults PerformFiltering(Java.Lang.ICharSequence constraint);

        protected abstract void PublishResults(Java.Lang.ICharSequence constraint, FilterResults results);

        public virtual Java.Lang.ICharSequence ConvertResultToStringFormatted(Java.Lang.Object resultValue) => resultValue == null ? null : new Java.Lang.String(resultValue.ToString());

        /// <summary>Runs the filter now and publishes its results.</summary>
        public void InvokeFilter(Java.Lang.ICharSequence constraint)
        {
            // Filtering and publishing run at once on the caller's thread; the platform filters on
            // a worker thread and publishes later on the UI thread.
            var results = PerformFiltering(constraint);
            PublishResults(constraint, results);
        }

        public void InvokeFilter(string constraint) => InvokeFilter(constraint == null ? null : new Java.Lang.String(constraint));

        public class FilterResults : Java.Lang.Object
        {
            public int Count { get; set; }

            public Java.Lang.Object Values { get; set; }
        }
    }

    public enum ChoiceMode
    {
        None = 0,
        Single = 1,
        Multiple = 2,
    }

    /// <summary>A view that shows the rows of an adapter.</summary>
    public abstract class AdapterView : ViewGroup
    {
        protected AdapterView(Context context) : base(context)
        {
        }

        protected AdapterView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        protected AdapterView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        protected AdapterView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public const int InvalidPosition = -1;

        public event EventHandler<ItemClickEventArgs> ItemClick;

        public event EventHandler<ItemLongClickEventArgs> ItemLongClick;

        public event EventHandler<ItemSelectedEventArgs> ItemSelected;

        public event EventHandler<NothingSelectedEventArgs> NothingSelected;

        IOnItemClickListener _itemClickListener;
        IOnItemSelectedListener _itemSelectedListener;

        public IOnItemClickListener OnItemClickListener
        {
            get => _itemClickListener;
            set => _itemClickListener = value;
        }

        public IOnItemSelectedListener OnItemSelectedListener
        {
            get => _itemSelectedListener;
            set => _itemSelectedListener = value;
        }

        public View EmptyView { get; set; }

        public int SelectedItemPosition { get; private set; } = InvalidPosition;

        public virtual View SelectedView => SelectedItemPosition < 0 ? null : GetChildAt(SelectedItemPosition);

        public Java.Lang.Object SelectedItem => SelectedItemPosition < 0 || RawAdapter == null || SelectedItemPosition >= RawAdapter.Count ? null : RawAdapter.GetItem(SelectedItemPosition);

        public long SelectedItemId => SelectedItemPosition < 0 || RawAdapter == null ? long.MinValue : RawAdapter.GetItemId(SelectedItemPosition);

        public int Count => RawAdapter?.Count ?? 0;

        public Java.Lang.Object GetItemAtPosition(int position) => RawAdapter?.GetItem(position);

        public long GetItemIdAtPosition(int position) => RawAdapter?.GetItemId(position) ?? long.MinValue;

        /// <summary>
        /// Every row is built as a child, so all rows count as visible, and child index equals
        /// position as long as GetView never returns null; the platform builds only the rows on
        /// screen.
        /// </summary>
        public int FirstVisiblePosition => 0;

        public int LastVisiblePosition => Count - 1;

        public int GetPositionForView(View view)
        {
            for (var i = 0; i < ChildCount; i++)
            {
                var child = GetChildAt(i);
                for (var v = view; v != null; v = v.Parent as View)
                {
                    if (v == child)
                    {
                        return i;
                    }
                }
            }
            return InvalidPosition;
        }

        internal abstract IAdapter RawAdapter { get; }

        DataSetObserver _observer;

        internal void Watch(IAdapter oldAdapter, IAdapter adapter)
        {
            if (oldAdapter != null && _observer != null)
            {
                oldAdapter.UnregisterDataSetObserver(_observer);
            }
            _observer = new RefreshObserver(this);
            adapter?.RegisterDataSetObserver(_observer);
            Refresh();
        }

        /// <summary>Builds one child a row, from the adapter.</summary>
        internal virtual void Refresh()
        {
            var adapter = RawAdapter;
            var old = Children.ToList();
            RemoveAllViews();
            if (adapter == null)
            {
                return;
            }
            for (var i = 0; i < adapter.Count; i++)
            {
                var convert = i < old.Count && adapter.GetItemViewType(i) == 0 ? old[i] : null;
                var row = adapter.GetView(i, convert, this);
                if (row != null)
                {
                    if (row.Parent is ViewGroup parent)
                    {
                        parent.RemoveView(row);
                    }
                    AddView(row);
                }
            }
            if (SelectedItemPosition >= adapter.Count)
            {
                SelectedItemPosition = adapter.Count > 0 ? adapter.Count - 1 : InvalidPosition;
            }
        }

        sealed class RefreshObserver : DataSetObserver
        {
            readonly AdapterView _owner;

            public RefreshObserver(AdapterView owner)
            {
                _owner = owner;
            }

            public override void OnChanged() => _owner.Refresh();

            public override void OnInvalidated() => _owner.Refresh();
        }

        /// <summary>The user taps a row.</summary>
        public virtual bool PerformItemClick(View view, int position, long id)
        {
            var handled = false;
            if (_itemClickListener != null)
            {
                _itemClickListener.OnItemClick(this, view, position, id);
                handled = true;
            }
            if (ItemClick != null)
            {
                ItemClick(this, new ItemClickEventArgs(this, view, position, id));
                handled = true;
            }
            return handled;
        }

        public bool PerformItemLongClick(int position)
        {
            var args = new ItemLongClickEventArgs(true, this, GetChildAt(position), position, GetItemIdAtPosition(position));
            ItemLongClick?.Invoke(this, args);
            return args.Handled;
        }

        public virtual void SetSelection(int position)
        {
            if (position == SelectedItemPosition)
            {
                return;
            }
            // Listeners and events run at once inside this call; the platform reports a selection
            // change from its next layout.
            SelectedItemPosition = position;
            if (position < 0)
            {
                _itemSelectedListener?.OnNothingSelected(this);
                NothingSelected?.Invoke(this, new NothingSelectedEventArgs(this));
                return;
            }
            var id = GetItemIdAtPosition(position);
            _itemSelectedListener?.OnItemSelected(this, GetChildAt(position), position, id);
            ItemSelected?.Invoke(this, new ItemSelectedEventArgs(this, GetChildAt(position), position, id));
        }

        public void SetSelection(int position, bool animate) => SetSelection(position);

        public interface IOnItemClickListener : IJavaObject
        {
            void OnItemClick(AdapterView parent, View view, int position, long id);
        }

        public interface IOnItemSelectedListener : IJavaObject
        {
            void OnItemSelected(AdapterView parent, View view, int position, long id);

            void OnNothingSelected(AdapterView parent);
        }

        public interface IOnItemLongClickListener : IJavaObject
        {
            bool OnItemLongClick(AdapterView parent, View view, int position, long id);
        }

        public class ItemClickEventArgs : EventArgs
        {
            public ItemClickEventArgs(AdapterView parent, View view, int position, long id)
            {
                Parent = parent;
                View = view;
                Position = position;
                Id = id;
            }

            public AdapterView Parent { get; }

            public View View { get; }

            public int Position { get; }

            public long Id { get; }
        }

        public class ItemLongClickEventArgs : EventArgs
        {
            public ItemLongClickEventArgs(bool handled, AdapterView parent, View view, int position, long id)
            {
                Handled = handled;
                Parent = parent;
                View = view;
                Position = position;
                Id = id;
            }

            public bool Handled { get; set; }

            public AdapterView Parent { get; }

            public View View { get; }

            public int Position { get; }

            public long Id { get; }
        }

        public class ItemSelectedEventArgs : EventArgs
        {
            public ItemSelectedEventArgs(AdapterView parent, View view, int position, long id)
            {
                Parent = parent;
                View = view;
                Position = position;
                Id = id;
            }

            public AdapterView Parent { get; }

            public View View { get; }

            public int Position { get; }

            public long Id { get; }
        }

        public class NothingSelectedEventArgs : EventArgs
        {
            public NothingSelectedEventArgs(AdapterView parent)
            {
                Parent = parent;
            }

            public AdapterView Parent { get; }
        }
    }

    public abstract class AdapterView<T> : AdapterView where T : class, IAdapter
    {
        T _adapter;

        protected AdapterView(Context context) : base(context)
        {
        }

        protected AdapterView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        protected AdapterView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        protected AdapterView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public virtual T Adapter
        {
            get => _adapter;
            set
            {
                var old = _adapter;
                _adapter = value;
                Watch(old, value);
            }
        }

        internal override IAdapter RawAdapter => _adapter;
    }

    public abstract class AbsListView : AdapterView<IListAdapter>
    {
        protected AbsListView(Context context) : base(context)
        {
        }

        protected AbsListView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        protected AbsListView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        protected AbsListView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        readonly HashSet<int> _checked = new HashSet<int>();

        public ChoiceMode ChoiceMode { get; set; }

        /// <summary>
        /// Gives the only checked row in any choice mode; the platform gives a row only in Single
        /// mode.
        /// </summary>
        public int CheckedItemPosition => _checked.Count == 1 ? _checked.First() : InvalidPosition;

        public int CheckedItemCount => _checked.Count;

        public bool IsItemChecked(int position) => _checked.Contains(position);

        /// <summary>
        /// Checks are stored in every mode, None included; the platform ignores this call when the
        /// choice mode is None.
        /// </summary>
        public void SetItemChecked(int position, bool value)
        {
            if (ChoiceMode == ChoiceMode.Single && value)
            {
                _checked.Clear();
            }
            if (value)
            {
                _checked.Add(position);
            }
            else
            {
                _checked.Remove(position);
            }
        }

        public void ClearChoices() => _checked.Clear();

        public bool FastScrollEnabled { get; set; }

        public bool TextFilterEnabled { get; set; }

        /// <summary>
        /// Does nothing, and Scroll and ScrollStateChanged are never raised in this stub.
        /// </summary>
        public void SmoothScrollToPosition(int position)
        {
        }

        public event EventHandler<ScrollEventArgs> Scroll;

        public event EventHandler<ScrollStateChangedEventArgs> ScrollStateChanged;

        public override bool PerformItemClick(View view, int position, long id)
        {
            if (ChoiceMode != ChoiceMode.None)
            {
                SetItemChecked(position, ChoiceMode == ChoiceMode.Single || !IsItemChecked(position));
            }
            return base.PerformItemClick(view, position, id);
        }

        public class ScrollEventArgs : EventArgs
        {
            public ScrollEventArgs(AbsListView view, int firstVisibleItem, int visibleItemCount, int totalItemCount)
            {
                View = view;
                FirstVisibleItem = firstVisibleItem;
                VisibleItemCount = visibleItemCount;
                TotalItemCount = totalItemCount;
            }

            public AbsListView View { get; }

            public int FirstVisibleItem { get; }

            public int VisibleItemCount { get; }

            public int TotalItemCount { get; }
        }

        public class ScrollStateChangedEventArgs : EventArgs
        {
            public ScrollStateChangedEventArgs(AbsListView view, ScrollState scrollState)
            {
                View = view;
                ScrollState = scrollState;
            }

            public AbsListView View { get; }

            public ScrollState ScrollState { get; }
        }
    }

    public enum ScrollState
    {
        Idle = 0,
        TouchScroll = 1,
        Fling = 2,
    }

    public class ListView : AbsListView
    {
        public ListView(Context context) : base(context)
        {
        }

        public ListView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public ListView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        protected ListView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public Android.Graphics.Drawables.Drawable Divider { get; set; }

        public int DividerHeight { get; set; }

        public int HeaderViewsCount { get; private set; }

        /// <summary>
        /// Only counts headers: the view is not added as a child and row positions do not shift,
        /// unlike the platform list.
        /// </summary>
        public void AddHeaderView(View v)
        {
            HeaderViewsCount++;
        }

        public void AddFooterView(View v)
        {
        }

        public void SetSelectionFromTop(int position, int y) => SetSelection(position);
    }

    public class GridView : AbsListView
    {
        public GridView(Context context) : base(context)
        {
        }

        public GridView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public int NumColumns { get; set; }
    }

    public abstract class AbsSpinner : AdapterView<ISpinnerAdapter>
    {
        protected AbsSpinner(Context context) : base(context)
        {
        }

        protected AbsSpinner(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        protected AbsSpinner(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        protected AbsSpinner(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// As a phone's spinner: once it has items (its adapter set, or items come to it) and none is
        /// chosen, it chooses the first and tells its listener, in its next layout (posted to the UI
        /// thread, after the work that gave the items); a gone spinner has no layout, so it chooses
        /// once it is shown.
        /// </summary>
        internal override void Refresh()
        {
            base.Refresh();
            ChooseFirstInNextLayout();
        }

        protected override void OnVisibilityChanged(View changedView, [GeneratedEnum] ViewStates visibility)
        {
            base.OnVisibilityChanged(changedView, visibility);
            ChooseFirstInNextLayout();
        }

        private void ChooseFirstInNextLayout()
        {
            if (Count > 0 && SelectedItemPosition < 0)
            {
                Post(() =>
                {
                    if (Count > 0 && SelectedItemPosition < 0 && Visibility != ViewStates.Gone)
                    {
                        SetSelection(0);
                    }
                });
            }
        }
    }

    public class Spinner : AbsSpinner
    {
        public Spinner(Context context) : base(context)
        {
        }

        public Spinner(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public Spinner(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        protected Spinner(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public string Prompt { get; set; }

        public void SetPopupBackgroundResource(int resId)
        {
        }

        public bool PerformClick(int position)
        {
            SetSelection(position);
            return true;
        }
    }
}

namespace Android.Database
{
    public abstract class DataSetObserver : Java.Lang.Object
    {
        public virtual void OnChanged()
        {
        }

        public virtual void OnInvalidated()
        {
        }
    }

    public interface ICursor : IJavaObject
    {
        int Count { get; }

        bool MoveToFirst();

        bool MoveToNext();

        int GetColumnIndex(string columnName);

        int GetColumnIndexOrThrow(string columnName);

        string GetString(int columnIndex);

        int GetInt(int columnIndex);

        long GetLong(int columnIndex);

        void Close();
    }
}
