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
    }
}
