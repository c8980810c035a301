// JalvaNex.Libraries.Droid, written for this project from its callers: the holder of a group row of
// an expandable list (a click on it expands or collapses the group), and the list view itself.
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using JalvaNex.Libraries.Droid.Support.V7.Components.Adapters.ExpandableRecyclerView;
using MvvmCross.Droid.Support.V7.RecyclerView;
using MvvmCross.Platforms.Android.Binding.BindingContext;

namespace JalvaNex.Libraries.Droid.Support.V7.Components.Controls.ExpandableRecyclerViewComponents
{
    /// <summary>Told when a group row is expanded or collapsed.</summary>
    public interface IParentViewHolderExpandCollapseListener
    {
        void OnParentExpanded(int position);

        void OnParentCollapsed(int position);
    }

    public class ParentViewHolder : MvxRecyclerViewHolder
    {
        private IParentViewHolderExpandCollapseListener _listener;

        public ParentViewHolder(View itemView, IMvxAndroidBindingContext context) : base(itemView, context)
        {
            if (itemView != null)
            {
                itemView.Click += OnItemViewClick;
            }
        }

        protected ParentViewHolder(IntPtr handle, JniHandleOwnership ownership) : base(handle, ownership)
        {
        }

        public bool IsExpanded { get; set; } = true;

        public void SetExpandCollapseListener(IParentViewHolderExpandCollapseListener listener)
        {
            _listener = listener;
        }

        private void OnItemViewClick(object sender, EventArgs e)
        {
            var position = AdapterPosition;
            IsExpanded = !IsExpanded;
            if (IsExpanded)
            {
                _listener?.OnParentExpanded(position);
            }
            else
            {
                _listener?.OnParentCollapsed(position);
            }
        }
    }

    /// <summary>A recycler view of groups and their children; the child template comes from its ChildItemTemplate attribute.</summary>
    public class ExpandableRecyclerView : MvxRecyclerView
    {
        public ExpandableRecyclerView(Context context, IAttributeSet attrs) : this(context, attrs, 0)
        {
        }

        public ExpandableRecyclerView(Context context, IAttributeSet attrs, int defStyle) : this(context, attrs, defStyle, new ExpandableRecyclerViewAdapter())
        {
        }

        public ExpandableRecyclerView(Context context, IAttributeSet attrs, int defStyle, MvxRecyclerAdapter adapter) : base(context, attrs, defStyle, adapter)
        {
            if (adapter is IExpandableRecyclerViewAdapter expandable)
            {
                expandable.ChildTemplateId = attrs?.GetAttributeResourceValue(null, "ChildItemTemplate", 0) ?? 0;
            }
        }

        protected ExpandableRecyclerView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// The selected children (the bound selection list): where the adapter allows selection, a
        /// tapped child row is added to it, or taken out when it is in it.
        /// </summary>
        public System.Collections.IList SelectedItems { get; set; }

        /// <summary>Whether one child at most is selected: a tapped child then takes the place of the one selected.</summary>
        public bool SingleSelection { get; set; }
    }
}
