// JalvaNex.Libraries.Droid, written for this project from its callers: a recycler view whose items
// can be selected (its adapter is a SelectableRecyclerViewAdapter unless it is given another).
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using JalvaNex.Libraries.Droid.Support.V7.Components.Adapters;
using JalvaNex.Libraries.Droid.Support.V7.Components.Controls.SelectableRecyclerViewComponents;
using MvvmCross.Droid.Support.V7.RecyclerView;

namespace JalvaNex.Libraries.Droid.Support.V7.Components.Controls
{
    public class SelectableRecyclerView : MvxRecyclerView
    {
        private System.Collections.IList _selectedItems;

        public SelectableRecyclerView(Context context, IAttributeSet attrs) : this(context, attrs, 0)
        {
        }

        public SelectableRecyclerView(Context context, IAttributeSet attrs, int defStyle) : this(context, attrs, defStyle, new SelectableRecyclerViewAdapter(new SelectableViewHolderManager()))
        {
        }

        public SelectableRecyclerView(Context context, IAttributeSet attrs, int defStyle, MvxRecyclerAdapter adapter) : base(context, attrs, defStyle, adapter)
        {
        }

        protected SelectableRecyclerView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// The selected items (the bound selection list): a tapped row's item is added to it, or
        /// taken out when it is in it, and each row shows whether its item is in it.
        /// </summary>
        public System.Collections.IList SelectedItems
        {
            get => _selectedItems;
            set
            {
                _selectedItems = value;
                Adapter?.NotifyDataSetChanged();
            }
        }

        /// <summary>Whether one item at most is selected: a tapped row's item then takes the place of the one selected.</summary>
        public bool SingleSelection { get; set; }
    }
}
