// JalvaNex.Libraries.Droid, written for this project from its callers: the adapter of a list whose
// items can be selected; its holders come from a holder manager.
using Android.Views;
using JalvaNex.Libraries.Droid.Support.V7.Components.Controls;
using JalvaNex.Libraries.Droid.Support.V7.Components.Controls.SelectableRecyclerViewComponents;
using MvvmCross.Droid.Support.V7.RecyclerView;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using RecyclerView = Android.Support.V7.Widget.RecyclerView;

namespace JalvaNex.Libraries.Droid.Support.V7.Components.Adapters
{
    public class SelectableRecyclerViewAdapter : MvxRecyclerAdapter
    {
        /// <summary>
        /// Makes the holders; a default SelectableViewHolderManager is used when none is given.
        /// </summary>
        protected readonly SelectableViewHolderManager _selectableViewHolderManager;
        /// <summary>
        /// Selection by position, used only when the list provides no SelectedItems collection.
        /// </summary>
        private int _selectedPosition = RecyclerView.NoPosition;
        private SelectableRecyclerView _list;

        public SelectableRecyclerViewAdapter(SelectableViewHolderManager selectableViewHolderManager)
            : this(selectableViewHolderManager, MvxAndroidBindingContextHelpers.Current())
        {
        }

        public SelectableRecyclerViewAdapter(SelectableViewHolderManager selectableViewHolderManager, IMvxAndroidBindingContext bindingContext)
            : base(bindingContext)
        {
            _selectableViewHolderManager = selectableViewHolderManager ?? new SelectableViewHolderManager();
        }

        /// <summary>The position of the selected item (NoPosition: none).</summary>
        public int SelectedPosition
        {
            get => _selectedPosition;
            set
            {
                // Both the old and the new position are redrawn, so the old row loses its selected
                // look and the new one gains it; NoPosition on either side redraws nothing there.
                var previous = _selectedPosition;
                _selectedPosition = value;
                if (previous != RecyclerView.NoPosition)
                {
                    NotifyItemChanged(previous);
                }

                if (value != RecyclerView.NoPosition)
                {
                    NotifyItemChanged(value);
                }
            }
        }

        /// <summary>
        /// Read through GetItem at call time, so it is whatever item is now at that position.
        /// </summary>
        public object SelectedItem => _selectedPosition == RecyclerView.NoPosition ? null : GetItem(_selectedPosition);

        public override void OnAttachedToRecyclerView(RecyclerView recyclerView)
        {
            base.OnAttachedToRecyclerView(recyclerView);
            _list = recyclerView as SelectableRecyclerView;
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            // Falls back to the application context when no parent is given.
            var itemBindingContext = new MvxAndroidBindingContext(parent?.Context ?? Android.App.Application.Context, BindingContext?.LayoutInflaterHolder);
            var holder = _selectableViewHolderManager.CreateNewHolder(InflateViewForHolder(parent, viewType, itemBindingContext), itemBindingContext);
            holder.Click = ItemClick;
            holder.LongClick = ItemLongClick;
            // On a tap with no selection list, the row becomes the selected position; with a
            // selection list, the row's item is toggled in that list.
            holder.ItemView.Click += (sender, args) =>
            {
                var selected = _list?.SelectedItems;
                if (selected == null)
                {
                    // AdapterPosition is read at the tap, so it is the row's current position, not
                    // its position at creation.
                    SelectedPosition = holder.AdapterPosition;
                    return;
                }

                var item = GetItem(holder.AdapterPosition);
                if (!selected.Contains(item))
                {
                    // In single selection the other items are dropped and all rows are redrawn, so
                    // none still shows as selected; with [A] selected, tapping B leaves [B].
                    if (_list.SingleSelection && selected.Count > 0)
                    {
                        selected.Clear();
                        NotifyDataSetChanged();
                    }
                    selected.Add(item);
                }
                else
                {
                    selected.Remove(item);
                }

                // The tapped holder is updated directly instead of waiting for a rebind.
                holder.IsSelected = selected.Contains(item);
            };
            return holder;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            // The base binds the item before the selected state is set.
            base.OnBindViewHolder(holder, position);
            if (holder is SelectableViewHolder selectable)
            {
                var selected = _list?.SelectedItems;
                // A recycled holder takes its state from the selection list when there is one, and
                // otherwise from the selected position.
                selectable.IsSelected = selected != null ? selected.Contains(GetItem(position)) : position == _selectedPosition;
            }
        }
    }
}
