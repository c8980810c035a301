// Stand-in for MvvmCross's RecyclerView support (MvvmCross.Droid.Support.V7.RecyclerView) written
// for this project: a recycler view whose adapter shows ItemsSource, each item inflated from its
// template by the template selector and bound through its holder's DataContext.
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Windows.Input;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Binding.Extensions;
using MvvmCross.Droid.Support.V7.RecyclerView.ItemTemplates;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.Views;

namespace MvvmCross.Droid.Support.V7.RecyclerView.ItemTemplates
{
    /// <summary>Picks the layout of each item.</summary>
    public interface IMvxTemplateSelector
    {
        int ItemTemplateId { get; set; }

        int GetItemViewType(object forItemObject);

        int GetItemLayoutId(int fromViewType);
    }

    /// <summary>One layout for all items.</summary>
    public class MvxDefaultTemplateSelector : IMvxTemplateSelector
    {
        public MvxDefaultTemplateSelector()
        {
        }

        public MvxDefaultTemplateSelector(int itemTemplateId)
        {
            ItemTemplateId = itemTemplateId;
        }

        public int ItemTemplateId { get; set; }

        public int GetItemViewType(object forItemObject) => ItemTemplateId;

        public int GetItemLayoutId(int fromViewType) => ItemTemplateId;
    }
}

namespace MvvmCross.Droid.Support.V7.RecyclerView
{
    public interface IMvxRecyclerViewHolder : IMvxBindingContextOwner
    {
        object DataContext { get; set; }

        ICommand Click { get; set; }

        ICommand LongClick { get; set; }

        int Id { get; set; }

        void OnAttachedToWindow();

        void OnDetachedFromWindow();

        void OnViewRecycled();
    }

    /// <summary>The holder of one item's view; setting DataContext binds the view to the item.</summary>
    public class MvxRecyclerViewHolder : Android.Support.V7.Widget.RecyclerView.ViewHolder, IMvxRecyclerViewHolder
    {
        private ICommand _click;
        private ICommand _longClick;

        public MvxRecyclerViewHolder(View itemView, IMvxAndroidBindingContext context) : base(itemView)
        {
            BindingContext = context;
        }

        protected MvxRecyclerViewHolder(IntPtr handle, JniHandleOwnership ownership) : base(handle, ownership)
        {
        }

        public IMvxBindingContext BindingContext { get; set; }

        public int Id { get; set; }

        public object DataContext
        {
            get => BindingContext?.DataContext;
            set
            {
                if (BindingContext != null)
                {
                    BindingContext.DataContext = value;
                }
            }
        }

        /// <summary>Whether its adapter gave it a click; a holder made without one never takes the list's.</summary>
        internal bool ClickGiven { get; private set; }

        public ICommand Click
        {
            get => _click;
            set
            {
                _click = value;
                ClickGiven = true;
                if (_click != null && ItemView != null)
                {
                    ItemView.Click -= OnItemViewClick;
                    ItemView.Click += OnItemViewClick;
                }
            }
        }

        public ICommand LongClick
        {
            get => _longClick;
            set
            {
                _longClick = value;
                if (_longClick != null && ItemView != null)
                {
                    ItemView.LongClick -= OnItemViewLongClick;
                    ItemView.LongClick += OnItemViewLongClick;
                }
            }
        }

        private void OnItemViewClick(object sender, EventArgs e)
        {
            if (_click != null && _click.CanExecute(DataContext))
            {
                _click.Execute(DataContext);
            }
        }

        private void OnItemViewLongClick(object sender, View.LongClickEventArgs e)
        {
            if (_longClick != null && _longClick.CanExecute(DataContext))
            {
                _longClick.Execute(DataContext);
            }
        }

        public virtual void OnAttachedToWindow()
        {
        }

        public virtual void OnDetachedFromWindow()
        {
        }

        public virtual void OnViewRecycled()
        {
            DataContext = null;
        }
    }

    /// <summary>The adapter of ItemsSource: one holder per item, its view from the template selector.</summary>
    public class MvxRecyclerAdapter : Android.Support.V7.Widget.RecyclerView.Adapter
    {
        private IEnumerable _itemsSource;
        private IMvxTemplateSelector _itemTemplateSelector;

        public MvxRecyclerAdapter() : this(MvxAndroidBindingContextHelpers.Current())
        {
        }

        public MvxRecyclerAdapter(IMvxAndroidBindingContext bindingContext)
        {
            BindingContext = bindingContext ?? new MvxAndroidBindingContext(Android.App.Application.Context, null);
        }

        protected MvxRecyclerAdapter(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        protected IMvxAndroidBindingContext BindingContext { get; }

        private ICommand _itemClick;
        private ICommand _itemLongClick;

        /// <summary>Runs with the tapped item (rows already shown take it too).</summary>
        public ICommand ItemClick
        {
            get => _itemClick;
            set
            {
                _itemClick = value;
                // Here a new command triggers a full rebind, and each holder is handed the current
                // command when it is attached again; MvvmCross only logs a warning and leaves
                // existing holders with the command they were created with.
                NotifyDataSetChanged();
            }
        }

        public ICommand ItemLongClick
        {
            get => _itemLongClick;
            set
            {
                _itemLongClick = value;
                NotifyDataSetChanged();
            }
        }

        public IMvxTemplateSelector ItemTemplateSelector
        {
            get => _itemTemplateSelector ?? (_itemTemplateSelector = new MvxDefaultTemplateSelector());
            set
            {
                _itemTemplateSelector = value;
                NotifyDataSetChanged();
            }
        }

        public int ItemTemplateId
        {
            get => ItemTemplateSelector.ItemTemplateId;
            set => ItemTemplateSelector.ItemTemplateId = value;
        }

        public virtual IEnumerable ItemsSource
        {
            get => _itemsSource;
            set => SetItemsSource(value);
        }

        protected virtual void SetItemsSource(IEnumerable value)
        {
            if (ReferenceEquals(_itemsSource, value))
            {
                return;
            }

            if (_itemsSource is INotifyCollectionChanged oldCollection)
            {
                oldCollection.CollectionChanged -= OnItemsSourceCollectionChanged;
            }

            _itemsSource = value;
            if (_itemsSource is INotifyCollectionChanged newCollection)
            {
                // The handler is attached by a plain event subscription here, so a collection
                // keeps this adapter alive until ItemsSource is changed again; MvvmCross
                // subscribes weakly instead.
                newCollection.CollectionChanged += OnItemsSourceCollectionChanged;
            }

            NotifyDataSetChanged();
        }

        /// <summary>
        /// Every change, whatever its action, rebinds the whole list in this stub; MvvmCross turns
        /// adds, removes, moves and replaces into item-range notifications and uses a full refresh
        /// only for a reset.
        /// </summary>
        protected virtual void OnItemsSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            NotifyDataSetChanged();
        }

        public override int ItemCount => _itemsSource.Count();

        public virtual object GetItem(int viewPosition) => _itemsSource.ElementAt(viewPosition);

        public override int GetItemViewType(int position) => ItemTemplateSelector.GetItemViewType(GetItem(position));

        public override Android.Support.V7.Widget.RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var itemBindingContext = new MvxAndroidBindingContext(parent?.Context ?? Android.App.Application.Context, BindingContext?.LayoutInflaterHolder);
            return new MvxRecyclerViewHolder(InflateViewForHolder(parent, viewType, itemBindingContext), itemBindingContext)
            {
                Click = ItemClick,
                LongClick = ItemLongClick
            };
        }

        protected virtual View InflateViewForHolder(ViewGroup parent, int viewType, IMvxAndroidBindingContext bindingContext)
        {
            var layoutId = ItemTemplateSelector.GetItemLayoutId(viewType);
            return bindingContext.BindingInflate(layoutId, parent, false);
        }

        public override void OnBindViewHolder(Android.Support.V7.Widget.RecyclerView.ViewHolder holder, int position)
        {
            var dataContext = GetItem(position);
            if (holder is IMvxRecyclerViewHolder viewHolder)
            {
                viewHolder.DataContext = dataContext;
            }
        }

        public override void OnViewAttachedToWindow(Java.Lang.Object holder)
        {
            base.OnViewAttachedToWindow(holder);
            if (holder is IMvxRecyclerViewHolder viewHolder)
            {
                if ((viewHolder as MvxRecyclerViewHolder)?.ClickGiven != false)
                {
                    viewHolder.Click = ItemClick ?? viewHolder.Click;
                    viewHolder.LongClick = ItemLongClick ?? viewHolder.LongClick;
                }
                viewHolder.OnAttachedToWindow();
            }
        }

        public override void OnViewDetachedFromWindow(Java.Lang.Object holder)
        {
            (holder as IMvxRecyclerViewHolder)?.OnDetachedFromWindow();
            base.OnViewDetachedFromWindow(holder);
        }

        public override void OnViewRecycled(Java.Lang.Object holder)
        {
            (holder as IMvxRecyclerViewHolder)?.OnViewRecycled();
            base.OnViewRecycled(holder);
        }
    }

    /// <summary>A recycler view that shows ItemsSource through its MvxRecyclerAdapter.</summary>
    public class MvxRecyclerView : Android.Support.V7.Widget.RecyclerView
    {
        public MvxRecyclerView(Context context, IAttributeSet attrs) : this(context, attrs, 0, new MvxRecyclerAdapter())
        {
        }

        public MvxRecyclerView(Context context, IAttributeSet attrs, int defStyle) : this(context, attrs, defStyle, new MvxRecyclerAdapter())
        {
        }

        public MvxRecyclerView(Context context, IAttributeSet attrs, int defStyle, MvxRecyclerAdapter adapter) : base(context, attrs, defStyle)
        {
            if (adapter == null)
            {
                return;
            }

            // This stub always sets a plain LinearLayoutManager, replacing any manager the base
            // constructor took from the layout's attributes; MvvmCross sets its guarded linear
            // manager only when none is set yet.
            SetLayoutManager(new Android.Support.V7.Widget.LinearLayoutManager(context));
            // Only the item template id is read from the attributes here; MvvmCross also builds
            // the template selector named in them and gives it to the adapter, falling back to a
            // default selector.
            var itemTemplateId = MvxAttributeHelpers.ReadListItemTemplateId(context, attrs);
            adapter.ItemTemplateId = itemTemplateId;
            Adapter = adapter;
        }

        protected MvxRecyclerView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public new MvxRecyclerAdapter Adapter
        {
            get => GetAdapter() as MvxRecyclerAdapter;
            set
            {
                var existing = Adapter;
                if (value != null && existing != null && value.ItemsSource == null)
                {
                    value.ItemsSource = existing.ItemsSource;
                    value.ItemClick = existing.ItemClick;
                    value.ItemLongClick = existing.ItemLongClick;
                    if (value.ItemTemplateSelector is MvxDefaultTemplateSelector && existing.ItemTemplateSelector != null)
                    {
                        value.ItemTemplateSelector = existing.ItemTemplateSelector;
                    }
                }

                SetAdapter(value);
            }
        }

        public IEnumerable ItemsSource
        {
            get => Adapter?.ItemsSource;
            set
            {
                if (Adapter != null)
                {
                    Adapter.ItemsSource = value;
                }
            }
        }

        public int ItemTemplateId
        {
            get => Adapter?.ItemTemplateId ?? 0;
            set
            {
                if (Adapter != null)
                {
                    Adapter.ItemTemplateId = value;
                }
            }
        }

        public IMvxTemplateSelector ItemTemplateSelector
        {
            get => Adapter?.ItemTemplateSelector;
            set
            {
                if (Adapter != null)
                {
                    Adapter.ItemTemplateSelector = value;
                }
            }
        }

        public ICommand ItemClick
        {
            get => Adapter?.ItemClick;
            set
            {
                if (Adapter != null)
                {
                    Adapter.ItemClick = value;
                }
            }
        }

        public ICommand ItemLongClick
        {
            get => Adapter?.ItemLongClick;
            set
            {
                if (Adapter != null)
                {
                    Adapter.ItemLongClick = value;
                }
            }
        }
    }
}
