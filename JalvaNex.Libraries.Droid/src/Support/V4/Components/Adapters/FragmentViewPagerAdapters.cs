// JalvaNex.Libraries.Droid, written for this project from its callers: view pager adapters whose
// pages are fragments, one a item of ItemsSource, each inflated from the item template and bound
// to its item.
using System.Collections;
using System.Collections.Specialized;
using Android.OS;
using Android.Support.V4.App;
using Android.Views;
using MvvmCross.Binding.Extensions;
using MvvmCross.Droid.Support.V4;
using MvvmCross.Platforms.Android.Binding.BindingContext;

namespace JalvaNex.Libraries.Droid.Support.V4.Components.Adapters
{
    /// <summary>A page: the item template bound to one item.</summary>
    public class ViewPagerFragment : MvxFragment
    {
        /// <summary>
        /// The pager's binding context; its layout inflater holder is reused for the page's view.
        /// </summary>
        private readonly IMvxAndroidBindingContext _parentBindingContext;
        private readonly int _itemTemplateId;
        private readonly object _source;

        public ViewPagerFragment()
        {
        }

        /// <summary>
        /// Sets DataContext to the item so the fragment's own bindings see it too; the template
        /// view gets its own binding context in GetBindableView.
        /// </summary>
        public ViewPagerFragment(IMvxAndroidBindingContext bindingContext, int itemTemplateId, object source)
        {
            _parentBindingContext = bindingContext;
            _itemTemplateId = itemTemplateId;
            _source = source;
            DataContext = source;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // The base view is not used; the page's view is always the one from GetBindableView.
            base.OnCreateView(inflater, container, savedInstanceState);
            return GetBindableView(_source, _itemTemplateId);
        }

        /// <summary>The view of the page: the template inflated for the item (0: the pager's item template; null without one).</summary>
        protected virtual View GetBindableView(object source, int templateId)
        {
            // OnCreateView always passes the stored template, so this fallback only matters to
            // overriders or other callers that pass 0.
            if (templateId == 0)
            {
                templateId = _itemTemplateId;
            }

            if (templateId == 0)
            {
                return null;
            }

            // A new binding context with the item as its data context binds the inflated template
            // to the item. The inflater holder comes from the pager's context, or from the
            // fragment's own when none was given.
            var context = new MvxAndroidBindingContext(Activity, _parentBindingContext?.LayoutInflaterHolder ?? (BindingContext as IMvxAndroidBindingContext)?.LayoutInflaterHolder, source);
            // Inflated with no parent and not attached; the fragment host attaches the view that
            // OnCreateView returns.
            return context.BindingInflate(templateId, null, false);
        }
    }

    /// <summary>What both pager adapters keep: the items, the template and the binding context.</summary>
    internal sealed class PagerItems
    {
        private IEnumerable _itemsSource;
        private readonly System.Action<NotifyCollectionChangedEventArgs> _changed;

        /// <summary>
        /// changed receives every change to report, including a Reset for each new source.
        /// </summary>
        public PagerItems(System.Action<NotifyCollectionChangedEventArgs> changed)
        {
            _changed = changed;
        }

        public IEnumerable ItemsSource
        {
            get => _itemsSource;
            set
            {
                // The old collection is detached before the new one is attached, so only the
                // current source reports changes.
                if (_itemsSource is INotifyCollectionChanged oldCollection)
                {
                    oldCollection.CollectionChanged -= OnCollectionChanged;
                }

                _itemsSource = value;
                if (_itemsSource is INotifyCollectionChanged newCollection)
                {
                    newCollection.CollectionChanged += OnCollectionChanged;
                }

                // A Reset is reported on every assignment, even of the same source or of null.
                _changed(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            }
        }

        /// <summary>
        /// Changes of the current source are passed on unchanged.
        /// </summary>
        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => _changed(e);
    }

    public class FragmentViewPagerAdapter : FragmentPagerAdapter
    {
        private readonly PagerItems _items;

        public FragmentViewPagerAdapter(FragmentManager fragmentManager, int itemTemplateId, IMvxAndroidBindingContext bindingContext) : base(fragmentManager)
        {
            ItemTemplateId = itemTemplateId;
            BindingContext = bindingContext;
            // The method group binds to the overload that takes the change arguments, so each
            // change goes through the virtual NotifyDataSetChanged(e). By default that ignores e
            // and redraws all pages.
            _items = new PagerItems(NotifyDataSetChanged);
        }

        protected IMvxAndroidBindingContext BindingContext { get; }

        public int ItemTemplateId { get; set; }

        public IEnumerable ItemsSource
        {
            get => _items.ItemsSource;
            set => _items.ItemsSource = value;
        }

        /// <summary>
        /// Count and ElementAt are the MvvmCross extensions for a non-generic IEnumerable, so the
        /// source needs no list interface.
        /// </summary>
        public override int Count => ItemsSource.Count();

        public object GetRawItem(int position) => ItemsSource.ElementAt(position);

        /// <summary>
        /// Each call makes a new fragment for the item now at that position.
        /// </summary>
        public override Fragment GetItem(int position) => new ViewPagerFragment(BindingContext, ItemTemplateId, GetRawItem(position));

        /// <summary>Pages are made anew when the items change (a page shows the item it was made for).</summary>
        public override int GetItemPosition(Java.Lang.Object @object) => PositionNone;

        public virtual void NotifyDataSetChanged(NotifyCollectionChangedEventArgs e)
        {
            NotifyDataSetChanged();
        }
    }

    public class FragmentViewPagerStateAdapter : FragmentStatePagerAdapter
    {
        private readonly PagerItems _items;

        /// <summary>
        /// Uses the binding context that MvxAndroidBindingContextHelpers reports as current at
        /// construction.
        /// </summary>
        public FragmentViewPagerStateAdapter(FragmentManager fragmentManager, int itemTemplateId) : this(fragmentManager, itemTemplateId, MvxAndroidBindingContextHelpers.Current())
        {
        }

        public FragmentViewPagerStateAdapter(FragmentManager fragmentManager, int itemTemplateId, IMvxAndroidBindingContext bindingContext) : base(fragmentManager)
        {
            ItemTemplateId = itemTemplateId;
            BindingContext = bindingContext;
            // Same wiring as FragmentViewPagerAdapter: every change, and every new source, redraws
            // the pages.
            _items = new PagerItems(NotifyDataSetChanged);
        }

        protected IMvxAndroidBindingContext BindingContext { get; }

        public int ItemTemplateId { get; set; }

        public IEnumerable ItemsSource
        {
            get => _items.ItemsSource;
            set => _items.ItemsSource = value;
        }

        public override int Count => ItemsSource.Count();

        public object GetRawItem(int position) => ItemsSource.ElementAt(position);

        public override Fragment GetItem(int position) => new ViewPagerFragment(BindingContext, ItemTemplateId, GetRawItem(position));

        /// <summary>Pages of removed items are dropped (their position is none).</summary>
        public override int GetItemPosition(Java.Lang.Object @object) => PositionNone;

        public virtual void NotifyDataSetChanged(NotifyCollectionChangedEventArgs e)
        {
            NotifyDataSetChanged();
        }
    }
}
