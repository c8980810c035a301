// JalvaNex.Libraries.Droid, written for this project from its callers: the adapter of a list of
// groups (IGroupItem) whose rows are each group followed, while it is expanded, by its children.
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows.Input;
using Android.Views;
using JalvaNex.Libraries.Core.Models;
using JalvaNex.Libraries.Droid.Support.V7.Components.Controls.ExpandableRecyclerViewComponents;
using MvvmCross.Commands;
using MvvmCross.Droid.Support.V7.RecyclerView;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using RecyclerView = Android.Support.V7.Widget.RecyclerView;

namespace JalvaNex.Libraries.Droid.Support.V7.Components.Adapters.ExpandableRecyclerView
{
    /// <summary>The view types of the rows.</summary>
    public static class ItemViewType
    {
        /// <summary>
        /// GetItemViewType gives PARENT to any row item that is an IGroupItem and CHILD to every
        /// other row.
        /// </summary>
        public const int PARENT = 0;

        public const int CHILD = 1;
    }

    public interface IExpandableRecyclerViewAdapter
    {
        int ChildTemplateId { get; set; }
    }

    public abstract class BaseExpandableRecyclerViewAdapter<TParentViewHolder, TChildViewHolder> : MvxRecyclerAdapter, IExpandableRecyclerViewAdapter, IParentViewHolderExpandCollapseListener
        where TParentViewHolder : ParentViewHolder
        where TChildViewHolder : RecyclerView.ViewHolder
    {
        /// <summary>
        /// Groups the user has collapsed. A group not in the set is expanded, so every group starts
        /// expanded; membership follows the IGroupItem's own equality.
        /// </summary>
        private readonly HashSet<IGroupItem> _collapsed = new HashSet<IGroupItem>();
        /// <summary>
        /// The children collections now subscribed to, kept so WatchChildren can detach them all
        /// before attaching again.
        /// </summary>
        private readonly List<INotifyCollectionChanged> _watchedChildren = new List<INotifyCollectionChanged>();
        /// <summary>
        /// The last computed row list, filled by ItemCount and read by GetItem.
        /// </summary>
        private List<object> _rows = new List<object>();

        protected BaseExpandableRecyclerViewAdapter(IMvxAndroidBindingContext bindingContext) : base(bindingContext)
        {
        }

        /// <summary>The layout of the children's rows.</summary>
        public int ChildTemplateId { get; set; }

        /// <summary>Whether a child row can be selected.</summary>
        public bool SelectionEnabled { get; set; }

        private Controls.ExpandableRecyclerViewComponents.ExpandableRecyclerView _list;
        private ICommand _selectCommand;

        public override void OnAttachedToRecyclerView(RecyclerView recyclerView)
        {
            base.OnAttachedToRecyclerView(recyclerView);
            // Null when the list is not an ExpandableRecyclerView; ToggleSelection then only runs
            // ItemClick.
            _list = recyclerView as Controls.ExpandableRecyclerViewComponents.ExpandableRecyclerView;
        }

        /// <summary>A tapped child row is selected or unselected (where a selection list is bound when it is tapped, which may be after its row came), then ItemClick runs.</summary>
        public override void OnViewAttachedToWindow(Java.Lang.Object holder)
        {
            base.OnViewAttachedToWindow(holder);
            // Only child rows get the selection command; group rows keep their own click handling.
            // The command is made once and shared by all child holders, and it is set on each
            // attach, replacing the Click given when the holder was created.
            if (holder is TChildViewHolder && holder is IMvxRecyclerViewHolder child)
            {
                // CanExecute defers to ItemClick and is true when no ItemClick is bound.
                child.Click = _selectCommand ?? (_selectCommand = new MvxCommand<object>(ToggleSelection, item => ItemClick?.CanExecute(item) ?? true));
            }
        }

        private void ToggleSelection(object item)
        {
            // The selection list is read at each tap, so a list bound after the rows were created
            // is still used.
            var selected = _list?.SelectedItems;
            if (selected != null)
            {
                if (selected.Contains(item))
                {
                    selected.Remove(item);
                }
                else
                {
                    // In single selection the previous choice is cleared first: with [A] selected,
                    // tapping B leaves [B], and tapping B again leaves [].
                    if (_list.SingleSelection)
                    {
                        selected.Clear();
                    }
                    selected.Add(item);
                }
            }

            // ItemClick runs after the selection is updated, whether or not a selection list
            // exists.
            ItemClick?.Execute(item);
        }

        protected override void SetItemsSource(IEnumerable value)
        {
            // A new source starts with every group expanded.
            _collapsed.Clear();
            base.SetItemsSource(value);
            // Runs after the base has taken the new source, since WatchChildren reads ItemsSource.
            WatchChildren();
        }

        protected override void OnItemsSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Re-subscribes before the base notifies, so groups added by this change already have
            // their children watched when the rows are rebuilt.
            WatchChildren();
            base.OnItemsSourceCollectionChanged(sender, e);
        }

        /// <summary>A group's children added or removed change the rows too: the adapter watches each group's children.</summary>
        private void WatchChildren()
        {
            // The lock keeps two calls from detaching and re-adding subscriptions at the same
            // time.
            lock (_watchedChildren)
            {
                foreach (var children in _watchedChildren)
                {
                    children.CollectionChanged -= OnChildrenChanged;
                }

                _watchedChildren.Clear();
                if (ItemsSource == null)
                {
                    return;
                }

                foreach (var item in ItemsSource)
                {
                    // Groups whose Children does not notify are still shown, but changes to their
                    // content are not followed.
                    if ((item as IGroupItem)?.Children is INotifyCollectionChanged children)
                    {
                        children.CollectionChanged += OnChildrenChanged;
                        _watchedChildren.Add(children);
                    }
                }
            }
        }

        private void OnChildrenChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Any child change redraws the whole list, and ItemCount then rebuilds the rows.
            NotifyDataSetChanged();
        }

        /// <summary>The rows: each group, then its children unless it is collapsed.</summary>
        private List<object> Rows()
        {
            var rows = new List<object>();
            if (ItemsSource == null)
            {
                return rows;
            }

            foreach (var item in ItemsSource)
            {
                rows.Add(item);
                // Example: G1 with children a and b, and G2 with child c, with G2 collapsed, give
                // the rows G1, a, b, G2.
                if (item is IGroupItem group && !_collapsed.Contains(group) && group.Children != null)
                {
                    foreach (var child in group.Children)
                    {
                        rows.Add(child);
                    }
                }
            }

            return rows;
        }

        /// <summary>
        /// Rebuilds the row list on every call, so the count reflects the current collapse state
        /// and children, and GetItem reads that same snapshot.
        /// </summary>
        public override int ItemCount => (_rows = Rows()).Count;

        public override object GetItem(int viewPosition)
        {
            // A position outside the snapshot triggers one rebuild; a position still outside after
            // it gives null.
            if (viewPosition < 0 || viewPosition >= _rows.Count)
            {
                _rows = Rows();
            }

            return viewPosition >= 0 && viewPosition < _rows.Count ? _rows[viewPosition] : null;
        }

        public override int GetItemViewType(int position)
        {
            // A row that is not an IGroupItem is a child, and so is a null item from GetItem.
            return GetItem(position) is IGroupItem ? ItemViewType.PARENT : ItemViewType.CHILD;
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            if (viewType == ItemViewType.PARENT)
            {
                var holder = OnCreateParentViewHolder(parent);
                // The listener lets the holder's expand and collapse reach OnParentExpanded and
                // OnParentCollapsed.
                holder.SetExpandCollapseListener(this);
                return holder;
            }

            return OnCreateChildViewHolder(parent);
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var item = GetItem(position);
            if (holder is TParentViewHolder parentHolder && item is IGroupItem group)
            {
                // The holder's expanded state is set from _collapsed before binding, so a recycled
                // group row shows its own group's state.
                parentHolder.IsExpanded = !_collapsed.Contains(group);
                OnBindParentViewHolder(parentHolder, position, group);
            }
            else if (holder is TChildViewHolder childHolder)
            {
                // A child holder is bound even when the row item is null.
                OnBindChildViewHolder(childHolder, position, item);
            }
        }

        public abstract TParentViewHolder OnCreateParentViewHolder(ViewGroup parentViewGroup);

        public abstract TChildViewHolder OnCreateChildViewHolder(ViewGroup childViewGroup);

        /// <summary>Binds a group row to its group.</summary>
        public virtual void OnBindParentViewHolder(TParentViewHolder parentViewHolder, int position, IGroupItem parentListItem)
        {
            parentViewHolder.DataContext = parentListItem;
        }

        /// <summary>Binds a child row to its item.</summary>
        public virtual void OnBindChildViewHolder(TChildViewHolder childViewHolder, int position, object childListItem)
        {
            if (childViewHolder is IMvxRecyclerViewHolder holder)
            {
                holder.DataContext = childListItem;
            }
        }

        public virtual void OnParentExpanded(int position)
        {
            // Remove returns true only when the group was collapsed, so the list is redrawn only
            // on an actual change; OnParentCollapsed does the same with Add.
            if (GetItem(position) is IGroupItem group && _collapsed.Remove(group))
            {
                NotifyDataSetChanged();
            }
        }

        public virtual void OnParentCollapsed(int position)
        {
            if (GetItem(position) is IGroupItem group && _collapsed.Add(group))
            {
                NotifyDataSetChanged();
            }
        }
    }

    /// <summary>
    /// The adapter of an expandable list that has none of its own: group rows from the item
    /// template, child rows from the child template (the item template when it has none).
    /// </summary>
    public class ExpandableRecyclerViewAdapter : BaseExpandableRecyclerViewAdapter<ParentViewHolder, MvxRecyclerViewHolder>
    {
        public ExpandableRecyclerViewAdapter() : this(MvxAndroidBindingContextHelpers.Current())
        {
        }

        public ExpandableRecyclerViewAdapter(IMvxAndroidBindingContext bindingContext) : base(bindingContext)
        {
        }

        public override ParentViewHolder OnCreateParentViewHolder(ViewGroup parentViewGroup)
        {
            // Each row gets its own binding context built on the list's inflater holder, so each
            // holder binds to its own item.
            var context = new MvxAndroidBindingContext(parentViewGroup.Context, BindingContext?.LayoutInflaterHolder);
            return new ParentViewHolder(context.BindingInflate(ItemTemplateId, parentViewGroup, false), context);
        }

        public override MvxRecyclerViewHolder OnCreateChildViewHolder(ViewGroup childViewGroup)
        {
            var context = new MvxAndroidBindingContext(childViewGroup.Context, BindingContext?.LayoutInflaterHolder);
            // 0 means no child template, and child rows then use the item template, like the
            // groups.
            var templateId = ChildTemplateId != 0 ? ChildTemplateId : ItemTemplateId;
            // The Click set here is replaced by the selection command once the row is attached to
            // the window.
            return new MvxRecyclerViewHolder(context.BindingInflate(templateId, childViewGroup, false), context) { Click = ItemClick, LongClick = ItemLongClick };
        }
    }
}
